// Stand-in for Unity's engine: Component, Behaviour, MonoBehaviour and the message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken, live, started;
		public GameObject gameObject { get { return go; } internal set { go = value; Player.components.Add(this); } }
		public Transform transform { get { return go?.transform; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return go.GetComponentsInParent<T>(includeInactive); }

		internal virtual bool isOn { get { return true; } }
		// The GameObject became active (on) or inactive in hierarchy.
		internal virtual void HierarchyChanged(bool on)
		{
			if (on) { awoken = true; if (isOn && !live) { live = true; OnEngineEnable(); } }
			else if (live) { live = false; OnEngineDisable(); }
		}
		internal virtual void OnEngineEnable() { }
		internal virtual void OnEngineDisable() { }
		internal void SetEnabled(bool v)
		{
			if (go == null || !awoken) return;
			if (v && !live && go.activeInHierarchy) { live = true; OnEngineEnable(); }
			else if (!v && live) { live = false; OnEngineDisable(); }
		}
		internal override void DestroyNow()
		{
			// A Transform is removed only together with its dying GameObject, and any other
			// request is silently ignored here, whereas Unity logs an error that destroying the
			// transform is not permitted.
			if (destroyed || this is Transform && !go.dying) return;
			if (live) { live = false; OnEngineDisable(); }
			OnEngineDestroy();
			destroyed = true;
			go.components.Remove(this);
			Player.components.Remove(this);
		}
		internal virtual void OnEngineDestroy() { }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled { get { return _enabled; } set { if (_enabled == value) return; _enabled = value; SetEnabled(value); } }
		internal override bool isOn { get { return _enabled; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

		internal override void HierarchyChanged(bool on)
		{
			if (on)
			{
				if (!awoken) { awoken = true; Messages.Send(this, "Awake"); }
				if (enabled && !live && go.activeInHierarchy && !destroyed) { live = true; Messages.Send(this, "OnEnable"); }
			}
			else
			{
				if (live) { live = false; Messages.Send(this, "OnDisable"); }
				StopAllCoroutines();
			}
		}
		internal override void OnEngineEnable() { Messages.Send(this, "OnEnable"); }
		internal override void OnEngineDisable() { Messages.Send(this, "OnDisable"); }
		internal override void OnEngineDestroy() { StopAllCoroutines(); if (awoken) Messages.Send(this, "OnDestroy"); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var e = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
			return Coroutine.Start(this, e, methodName);
		}
		public void StopCoroutine(string methodName) { foreach (var c in coroutines.ToArray()) if (c.method == methodName) c.Stop(); }
		public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) c.Stop(); }
		public static void print(object message) { Debug.Log(message); }
	}

	// Finds Unity messages by reflection (most derived first, private or not) and calls them.
	static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int argc)
		{
			if (cache.TryGetValue((type, name, argc), out var m)) return m;
			// Methods are matched by name and parameter count only, never by parameter type,
			// whereas Unity rejects a message method whose parameter has the wrong type.
			for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
			return cache[(type, name, argc)] = m;
		}

		internal static bool Send(MonoBehaviour mb, string name, object[] args = null, bool anyArity = false)
		{
			var m = Find(mb.GetType(), name, args?.Length ?? 0);
			if (m == null && anyArity) { m = Find(mb.GetType(), name, args == null ? 1 : 0); if (m != null) args = m.GetParameters().Length == 0 ? null : new object[] { null }; }
			if (m == null) return false;
			try
			{
				var r = m.Invoke(mb, args);
				if (r is IEnumerator e) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
			catch (Exception ex) { Debug.LogException(ex); }
			return true;
		}
	}
}
