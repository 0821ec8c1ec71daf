// Stand-in for Unity's engine: UnityEngine.Events (UnityEvent, UnityAction).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> calls = new List<Delegate>();
		internal UnityEventBase CloneFor(Func<Delegate, Delegate> rebind)
		{
			var c = (UnityEventBase)MemberwiseClone();
			c.calls = calls.Select(rebind).ToList();
			return c;
		}
		protected void Call(Action<Delegate> f) { foreach (var d in calls.ToArray()) f(d); }
		public void RemoveAllListeners() { calls.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }
		/// <summary>
		/// Only listeners added in code run here; Unity also runs the persistent ones set in the
		/// Inspector.
		/// </summary>
		public void Invoke() { Call(d => ((UnityAction)d)()); }
	}

}
