// Stand-in for Unity's engine: UnityEngine.Object (identity, destruction, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal bool destroyQueued;
		[NonSerialized] string _name = "";
		public virtual string name { get { return _name; } set { _name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj, float t = 0f)
		{
			if (IsNull(obj) || obj.destroyQueued) return;
			obj.destroyQueued = true;
			if (t > 0) Player.delayed.Add((obj, Time.time + t)); else Player.destroyQueue.Add(obj);
		}
		internal virtual void DestroyNow() { destroyed = true; }

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var l = new List<T>();
			// Only components of active GameObjects are gathered, so asking for GameObject itself
			// gives an empty array, whereas Unity returns the active GameObjects.
			foreach (var go in GameObject.all.ToArray())
				if (go.activeInHierarchy) foreach (var c in go.components) if (c is T x) l.Add(x);
			return l.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }
	}

	// Deep copy of a GameObject hierarchy, as Unity's Instantiate does through serialization.
	static class Cloner
	{
		public static Object Clone(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return (Object)CloneAsset(original);
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(Component, Component)>();
			GameObject root = CopyGo(src, null, map, pairs);
			foreach (var (s, d) in pairs) CopyFields(s, d, map);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = src.transform.position;
			root.transform.localRotation = src.transform.rotation;
			GameObject.roots.Add(root);
			if (root.activeInHierarchy) GameObject.Propagate(root, true);
			return map[original];
		}

		static object CloneAsset(Object o)
		{
			var c = (Object)Activator.CreateInstance(o.GetType(), true);
			CopyFields(o, c, new Dictionary<Object, Object>());
			c.name = o.name + "(Clone)";
			return c;
		}

		static GameObject CopyGo(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(s.name, false);
			g.activeSelf0 = s.activeSelf; g.layer = s.layer; g.tag = s.tag;
			map[s] = g;
			foreach (var c in s.components)
			{
				Component d;
				if (c is Transform)
				{
					if (c is RectTransform && !(g.transform is RectTransform)) g.SwapToRect();
					d = g.transform;
				}
				else { d = (Component)Activator.CreateInstance(c.GetType(), true); d.gameObject = g; g.components.Add(d); }
				map[c] = d; pairs.Add((c, d));
			}
			if (parent != null) { g.transform.parentT = parent; parent.children.Add(g.transform); }
			foreach (var ch in s.transform.children.ToArray()) CopyGo(ch.gameObject, g.transform, map, pairs);
			return g;
		}

		static void CopyFields(object s, object d, Dictionary<Object, Object> map)
		{
			for (var t = s.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Private fields without SerializeField are copied here as well when they hold
					// value types, strings, Object references, arrays, lists or delegates, whereas
					// Unity's Instantiate carries only serialized fields. Only other reference
					// types in such fields keep the copy's initializer value.
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					object v = f.GetValue(s);
					bool serial = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
					if (Convert(v, map, serial, out object nv)) f.SetValue(d, nv);
				}
		}

		// false = leave the copy's own (initializer) value
		static bool Convert(object v, Dictionary<Object, Object> map, bool serial, out object r)
		{
			r = v;
			if (v == null || v is string || v.GetType().IsValueType) return true;
			if (v is Object o) { r = map.TryGetValue(o, out var m) ? m : o; return true; }
			if (v is Array a)
			{
				var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { Convert(a.GetValue(i), map, true, out var e); na.SetValue(e, i); }
				r = na; return true;
			}
			var vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(vt);
				foreach (var e in (IList)v) { Convert(e, map, true, out var ne); nl.Add(ne); }
				r = nl; return true;
			}
			if (v is Delegate dl) { r = Rebind(dl, map); return true; }
			if (v is Events.UnityEventBase ev) { r = ev.CloneFor(x => Rebind(x, map)); return true; }
			if (!serial) return false;
			if (vt.IsDefined(typeof(SerializableAttribute), false) && !(v is IEnumerable) && vt.GetConstructor(Type.EmptyTypes) != null)
			{
				var n = Activator.CreateInstance(vt);
				CopyFields(v, n, map);
				r = n;
			}
			return true;
		}

		static Delegate Rebind(Delegate d, Dictionary<Object, Object> map)
		{
			var list = d.GetInvocationList();
			Delegate res = null;
			foreach (var x in list)
			{
				var y = x;
				if (x.Target is Object o && map.TryGetValue(o, out var m))
					y = Delegate.CreateDelegate(x.GetType(), m, x.Method);
				res = Delegate.Combine(res, y);
			}
			return res;
		}
	}
}
