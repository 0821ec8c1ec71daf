// Stand-in for Unity's engine: the player loop (extra class Player) and Time, in fixed game time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>
		/// The step is fixed at Player.Step, a thirtieth of a second, and time advances by that
		/// step on each Player.Frame, whereas in Unity both follow the real frame durations.
		/// </summary>
		public static float deltaTime { get { return Player.Step; } }
		public static int frameCount { get; internal set; }
	}

	// Extra: plays frames. Frame order as Unity's: Start, Update, coroutines, animators, LateUpdate,
	// visibility messages, screenshots, device callbacks, destruction.
	public static class Player
	{
		public const float Step = 1f / 30f;
		internal static List<Component> components = new List<Component>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<(Object o, float at)> delayed = new List<(Object, float)>();
		internal static List<string> screenshots = new List<string>();
		internal static List<Action> deviceCallbacks = new List<Action>(); // answers of the device's own threads
		internal static event Action OnReset;

		static IEnumerable<T> Live<T>() where T : Component
		{
			return components.OfType<T>().ToArray().Where(c => !c.destroyed && c.live);
		}

		public static void Frame()
		{
			Time.frameCount++;
			Time.time = (float)(Time.frameCount / 30.0);
			Input.BeginFrame();
			foreach (var mb in Live<MonoBehaviour>()) if (!mb.started && mb.live) { mb.started = true; Messages.Send(mb, "Start"); }
			foreach (var mb in Live<MonoBehaviour>()) if (mb.started && mb.live) Messages.Send(mb, "Update");
			Coroutine.RunAll();
			foreach (var a in Live<Animator>()) if (a.live) a.Advance(Step);
			foreach (var mb in Live<MonoBehaviour>()) if (mb.started && mb.live) Messages.Send(mb, "LateUpdate");
			foreach (var r in components.OfType<Renderer>().ToArray())
			{
				if (r.destroyed) continue;
				bool v = r.enabled && r.gameObject.activeInHierarchy;
				if (v == r.visible) continue;
				r.visible = v;
				foreach (var mb in r.gameObject.components.OfType<MonoBehaviour>().ToArray()) Messages.Send(mb, v ? "OnBecameVisible" : "OnBecameInvisible");
			}
			foreach (var s in screenshots.ToArray()) Texture2D.WriteBlankPng(s, Screen.width, Screen.height);
			screenshots.Clear();
			var calls = deviceCallbacks.ToArray();
			deviceCallbacks.Clear();
			foreach (var c in calls) c();
			foreach (var d in delayed.ToArray()) if (Time.time >= d.at - 1e-4f) { delayed.Remove(d); destroyQueue.Add(d.o); }
			var q = destroyQueue.ToArray();
			destroyQueue.Clear();
			foreach (var o in q) o.DestroyNow();
		}

		public static void Run(float seconds)
		{
			int n = (int)Math.Ceiling(seconds * 30 - 1e-3);
			for (int i = 0; i < n; i++) Frame();
		}

		// Extra: sends OnApplicationPause(paused) to every active behaviour, as the device would.
		public static void Pause(bool paused)
		{
			foreach (var mb in Live<MonoBehaviour>()) Messages.Send(mb, "OnApplicationPause", new object[] { paused });
		}

		public static void Reset()
		{
			for (int k = 0; k < 4; k++) // OnDisable/OnDestroy may make new objects (e.g. singletons)
				foreach (var g in GameObject.all.ToArray())
					if (!g.destroyed && !g.transform.root.gameObject.isAsset) { try { g.DestroyNow(); } catch (Exception e) { Debug.LogException(e); } }
			destroyQueue.Clear(); delayed.Clear(); screenshots.Clear(); deviceCallbacks.Clear();
			Coroutine.running.Clear();
			Time.frameCount = 0; Time.time = 0;
			Input.Clear();
			Application.ResetRecorded();
			AudioListener.volume = 1;
			UnityEngine.EventSystems.EventSystem.current = null;
			Random.InitState(0);
			OnReset?.Invoke();
		}
	}
}
