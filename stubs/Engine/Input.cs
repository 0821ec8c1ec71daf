// Stand-in for Unity's engine: Input, fed by the host/tests through the extras FeedTap, FeedClick, FeedDrag, FeedKey.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Ended }
	public enum KeyCode { Escape = 27, Home = 278, Menu = 319 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		class State { public Touch[] touches = new Touch[0]; public bool held, down, mouseOnly; public Vector2 delta; }
		static readonly Queue<State> queue = new Queue<State>();
		static State cur = new State();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), pendingKeys = new HashSet<KeyCode>();
		static Vector3 mouse = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		static Vector2 tail; // where the queued gestures end

		// Extra: a touch (and mouse button 0) that begins in the next frame and ends in the frame after.
		public static void FeedTap(Vector2 screenPos)
		{
			Enqueue(TouchPhase.Began, screenPos, Vector2.zero);
			Enqueue(TouchPhase.Ended, screenPos, Vector2.zero);
		}
		// Extra: mouse button 0 alone, as in the editor or on a desktop: no touch, down in the next frame, up in the frame after.
		public static void FeedClick(Vector2 screenPos)
		{
			FeedTap(screenPos);
			foreach (State s in queue.Skip(queue.Count - 2)) s.mouseOnly = true;
		}
		// Extra: a touch held over a few frames moving by delta from the current pointer position.
		public static void FeedDrag(Vector2 delta)
		{
			const int steps = 5;
			var p = queue.Count > 0 ? tail : (Vector2)mouse;
			Enqueue(TouchPhase.Began, p, Vector2.zero);
			for (int i = 0; i < steps; i++) { p += delta / steps; Enqueue(TouchPhase.Moved, p, delta / steps); }
			Enqueue(TouchPhase.Ended, p, Vector2.zero);
		}
		// Extra: the key goes down and up in the next frame (GetKeyUp true there only).
		public static void FeedKey(KeyCode key) { pendingKeys.Add(key); }

		static void Enqueue(TouchPhase ph, Vector2 pos, Vector2 d)
		{
			var t = new Touch { position = pos, phase = ph };
			queue.Enqueue(new State { touches = new[] { t }, held = ph != TouchPhase.Ended, down = ph == TouchPhase.Began, delta = d });
			tail = pos;
		}

		internal static void BeginFrame()
		{
			cur = queue.Count > 0 ? queue.Dequeue() : new State();
			if (cur.touches.Length > 0) mouse = cur.touches[0].position;
			if (cur.mouseOnly) cur.touches = new Touch[0];
			keys = pendingKeys;
			pendingKeys = new HashSet<KeyCode>();
		}
		internal static void Clear()
		{
			queue.Clear(); cur = new State(); keys.Clear(); pendingKeys.Clear();
			mouse = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		}

		public static int touchCount { get { return cur.touches.Length; } }
		public static Touch[] touches { get { return (Touch[])cur.touches.Clone(); } }
		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int b) { return b == 0 && cur.held; }
		public static bool GetMouseButtonDown(int b) { return b == 0 && cur.down; }
		public static float GetAxis(string name) { return name == "Mouse X" ? cur.delta.x : name == "Mouse Y" ? cur.delta.y : 0; }
		public static bool GetKeyUp(KeyCode k) { return keys.Contains(k); }
	}
}
