// Stand-in for Unity's engine: UnityEngine.Events (UnityEvent, UnityAction).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 a);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> calls = new List<Delegate>();
		public int GetPersistentEventCount() { return 0; }
		public void RemoveAllListeners() { calls.Clear(); }
		internal UnityEventBase CloneFor(Func<Delegate, Delegate> rebind)
		{
			var c = (UnityEventBase)MemberwiseClone();
			c.calls = calls.Select(rebind).ToList();
			return c;
		}
		protected void Call(Action<Delegate> f) { foreach (var d in calls.ToArray()) f(d); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void Invoke() { Call(d => ((UnityAction)d)()); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void Invoke(T0 a) { Call(d => ((UnityAction<T0>)d)(a)); }
	}

}
