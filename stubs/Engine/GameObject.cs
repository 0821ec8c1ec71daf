// Stand-in for Unity's engine: GameObject (hierarchy membership, activation, components, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal static List<GameObject> roots = new List<GameObject>();
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelf0 = true, isAsset, dying;
		[NonSerialized] Transform _transform;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			_transform = new Transform { gameObject = this };
			this.components.Add(_transform);
			all.Add(this);
			if (inScene) roots.Add(this);
		}

		// Extra: makes this root object an asset (a prefab of a bundle): not in the scene, no messages, not found.
		public void MarkAsPrefab()
		{
			if (activeInHierarchy) Propagate(this, false);
			isAsset = true;
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return _transform; } }
		public bool activeSelf { get { return activeSelf0; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!activeSelf0 || destroyed) return false;
				var p = _transform.parentT;
				return p == null ? !isAsset : p.gameObject.activeInHierarchy;
			}
		}
		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			// A destroyed object ignores SetActive in this stub; Unity throws a
			// MissingReferenceException when a destroyed GameObject is used this way.
			if (activeSelf0 == value || destroyed) return;
			bool before = activeInHierarchy;
			activeSelf0 = value;
			bool after = activeInHierarchy;
			if (before != after) Propagate(this, after);
		}

		// Sends Awake/OnEnable or OnDisable down a subtree whose activeInHierarchy changed. Switching
		// off reaches every child, also one that an OnDisable above switched off meanwhile: only
		// its components that are still enabled get OnDisable.
		internal static void Propagate(GameObject go, bool on)
		{
			foreach (var c in go.components.ToArray())
			{
				if (go.activeInHierarchy != on) return;
				if (!c.destroyed) c.HierarchyChanged(on);
			}
			foreach (var ch in go.transform.children.ToArray())
				if ((ch.gameObject.activeSelf0 || !on) && ch.gameObject.activeInHierarchy == on) Propagate(ch.gameObject, on);
		}

		internal void SwapToRect()
		{
			var old = _transform;
			var rt = new RectTransform { gameObject = this };
			rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
			rt.parentT = old.parentT; rt.children = old.children;
			foreach (var ch in rt.children) ch.parentT = rt;
			if (rt.parentT != null) rt.parentT.children[rt.parentT.children.IndexOf(old)] = rt;
			components[components.IndexOf(old)] = rt;
			_transform = rt;
			old.destroyed = true;
			Player.components.Remove(old);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			if (typeof(Transform).IsAssignableFrom(t))
			{
				if (t == typeof(RectTransform) && !(_transform is RectTransform)) SwapToRect();
				return _transform;
			}
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (r != null && GetComponent(r) == null) AddComponent(r);
			var c = (Component)Activator.CreateInstance(t, true);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy) c.HierarchyChanged(true);
			return c;
		}

		public T GetComponent<T>() { foreach (var c in components) if (c is T x) return x; return default(T); }
		public Component GetComponent(Type t) { foreach (var c in components) if (t.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		internal void Collect<T>(List<T> l, bool inactive, bool first)
		{
			if (!inactive && !activeInHierarchy) return;
			foreach (var c in components) if (c is T x) { l.Add(x); if (first) return; }
			foreach (var ch in transform.children) { if (first && l.Count > 0) return; ch.gameObject.Collect(l, inactive, first); }
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>(); Collect(l, includeInactive, true); return l.Count > 0 ? l[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>(); Collect(l, includeInactive, false); return l.ToArray();
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			for (var t = transform; t != null; t = t.parentT)
				if (includeInactive || t.gameObject.activeInHierarchy) l.AddRange(t.gameObject.components.OfType<T>());
			return l.ToArray();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			bool found = false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour mb && !c.destroyed)
					found |= Messages.Send(mb, methodName, value == null ? null : new[] { value }, true);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			var parts = name.Split('/').Where(p => p.Length > 0).ToArray();
			if (parts.Length == 0) return null;
			if (name.Contains('/'))
			{
				foreach (var r in roots.ToArray())
				{
					if (r.name != parts[0] || !r.activeInHierarchy) continue;
					var t = r.transform;
					for (int i = 1; i < parts.Length && t != null; i++)
						t = t.children.FirstOrDefault(c => c.name == parts[i] && c.gameObject.activeInHierarchy);
					if (t != null) return t.gameObject;
				}
				return null;
			}
			foreach (var r in roots.ToArray())
			{
				var l = new List<Transform>(); r.Collect(l, false, false);
				var f = l.FirstOrDefault(t => t.name == name);
				if (f != null) return f.gameObject;
			}
			return null;
		}

		internal override void DestroyNow()
		{
			if (destroyed || dying) return;
			dying = true;
			if (activeInHierarchy) Propagate(this, false);
			foreach (var ch in transform.children.ToArray()) ch.gameObject.DestroyNow();
			foreach (var c in components.ToArray()) c.DestroyNow();
			var p = transform.parentT;
			if (p != null) p.children.Remove(transform); else roots.Remove(this);
			transform.parentT = null;
			all.Remove(this);
			destroyed = true;
		}
	}
}
