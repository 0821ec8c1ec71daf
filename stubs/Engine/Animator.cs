// Stand-in for Unity's engine: Animator and RuntimeAnimatorController as a small state machine
// (state lengths, trigger/bool/exit transitions, animation events sent with SendMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		internal string defaultState;
		internal Dictionary<string, float> states = new Dictionary<string, float>();
		internal class Transition { public string from, to, param; public int kind; public bool value; } // kind 0 trigger, 1 bool, 2 exit
		internal class Event { public string state, method; public bool atEnd; }
		internal List<Transition> transitions = new List<Transition>();
		internal List<Event> events = new List<Event>();

		/// <summary>
		/// Built here from names with the Add methods, unlike Unity's RuntimeAnimatorController,
		/// which has no such constructor or builders and comes from an asset.
		/// </summary>
		public RuntimeAnimatorController(string name, string defaultState) { this.name = name; this.defaultState = defaultState; State(defaultState); }
		void State(string s) { if (s != null && !states.ContainsKey(s)) states[s] = 1f; }
		public RuntimeAnimatorController AddState(string state, float length = 1f) { states[state] = length; return this; }
		RuntimeAnimatorController Add(string from, string to, string param, int kind, bool value)
		{
			State(from); State(to);
			transitions.Add(new Transition { from = from, to = to, param = param, kind = kind, value = value });
			return this;
		}
		public RuntimeAnimatorController AddTrigger(string from, string to, string trigger) { return Add(from, to, trigger, 0, true); }
		public RuntimeAnimatorController AddBool(string from, string to, string param, bool value) { return Add(from, to, param, 1, value); }
		public RuntimeAnimatorController AddExit(string from, string to) { return Add(from, to, null, 2, true); }
		public RuntimeAnimatorController AddEvent(string state, bool atEnd, string method)
		{
			State(state);
			events.Add(new Event { state = state, atEnd = atEnd, method = method });
			return this;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		internal float time, len;
		public bool IsName(string name) { return state != null && (name == state || name == "Base Layer." + state); }
		public float normalizedTime { get { return len > 0 ? time / len : 0; } }
		public int nameHash { get { return state == null ? 0 : Animator.StringToHash(state); } }
	}

	public class Animator : Behaviour
	{
		RuntimeAnimatorController controller;
		[NonSerialized] string state;
		[NonSerialized] float time;
		[NonSerialized] bool endFired, enterPending;
		[NonSerialized] HashSet<string> triggers = new HashSet<string>();
		[NonSerialized] Dictionary<string, object> values = new Dictionary<string, object>();
		public float speed = 1f;

		public RuntimeAnimatorController runtimeAnimatorController { get { return controller; } set { controller = value; Restart(); } }
		internal override void OnEngineEnable() { Restart(); }

		void Restart()
		{
			triggers.Clear(); values.Clear();
			Enter(controller?.defaultState);
		}
		void Enter(string s)
		{
			state = s; time = 0; endFired = false; enterPending = s != null;
		}
		float Length(string s) { return controller != null && s != null && controller.states.TryGetValue(s, out var l) && l > 0 ? l : 1f; }

		internal void Advance(float dt)
		{
			if (controller == null || state == null) return;
			FireEnter();
			time += dt * speed;
			if (!endFired && time >= Length(state))
			{
				endFired = true;
				foreach (var e in controller.events.ToArray()) if (e.atEnd && e.state == state) Fire(e.method);
			}
			for (int guard = 0; guard < 4 && live; guard++)
			{
				var t = controller.transitions.FirstOrDefault(x => x.from == null && Holds(x)) ?? controller.transitions.FirstOrDefault(x => x.from == state && Holds(x));
				if (t == null) break;
				if (t.kind == 0) triggers.Remove(t.param);
				Enter(t.to);
				FireEnter();
			}
		}
		bool Holds(RuntimeAnimatorController.Transition t)
		{
			if (t.kind == 0) return triggers.Contains(t.param);
			if (t.kind == 1) return t.to != state && GetBool(t.param) == t.value;
			return endFired && time >= Length(state);
		}
		void FireEnter()
		{
			if (!enterPending) return;
			enterPending = false;
			foreach (var e in controller.events.ToArray()) if (!e.atEnd && e.state == state) Fire(e.method);
		}
		/// <summary>
		/// Events go out with DontRequireReceiver, so an event with no handler passes silently,
		/// unlike Unity, which logs an error that the AnimationEvent has no receiver.
		/// </summary>
		void Fire(string method) { gameObject.SendMessage(method, null, SendMessageOptions.DontRequireReceiver); }

		/// <summary>
		/// The layer argument is ignored in this stub, which keeps a single state machine; Unity
		/// reads the given layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			return controller == null ? new AnimatorStateInfo() : new AnimatorStateInfo { state = state, time = time, len = Length(state) };
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (controller == null) return;
			var s = stateName.StartsWith("Base Layer.") ? stateName.Substring(11) : stateName;
			if (!controller.states.ContainsKey(s)) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
			if (s == state && float.IsNegativeInfinity(normalizedTime)) return;
			Enter(s);
			if (!float.IsInfinity(normalizedTime)) time = normalizedTime * Length(s);
		}
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			var s = controller?.states.Keys.FirstOrDefault(k => StringToHash(k) == stateNameHash || StringToHash("Base Layer." + k) == stateNameHash);
			if (s != null) Play(s, layer, normalizedTime); else Debug.LogWarning("Animator.GotoState: State could not be found");
		}

		/// <summary>
		/// Any name is accepted, and a name never set reads false; Unity logs a warning for a
		/// parameter the controller does not define.
		/// </summary>
		public void SetTrigger(string name) { triggers.Add(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
		public void SetBool(string name, bool v) { values[name] = v; }
		public bool GetBool(string name) { return values.TryGetValue(name, out var v) && v is bool b && b; }

		public static int StringToHash(string name) { return (int)Texture2D.Crc32(Encoding.UTF8.GetBytes(name)); }
	}
}
