// Stand-in for the engine's Object.Instantiate: a deep copy of an object, its children and its
// components' fields, with references inside the copied hierarchy pointing at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Copies a GameObject tree for Instantiate: CopyTree builds the objects and maps each original
	/// to its copy, then component fields are copied, with references into the tree redirected
	/// through that map.
	/// </summary>
	static class Cloner
	{
		internal static Object Clone(Object original, Transform parent)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			return Clone(original, parent, src.transform.position, src.transform.rotation, false);
		}

		internal static Object Clone(Object original, Transform parent, Vector3 position, Quaternion rotation)
		{
			return Clone(original, parent, position, rotation, true);
		}

		static Object Clone(Object original, Transform parent, Vector3 position, Quaternion rotation, bool placed)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			GameObject copy = null;
			EngineLoop.Defer(() =>
			{
				copy = CopyTree(src, map);
				copy.name = src.name + "(Clone)";
				if (parent != null) copy.transform.SetParent(parent, false);
				if (placed) { copy.transform.position = position; copy.transform.rotation = rotation; }
				foreach (var pair in map.ToList())
				{
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
				}
				foreach (var pair in map.ToList())
				{
					if (pair.Key is Component c && !(c is Transform)) EngineLoop.ComponentAdded((Component)pair.Value);
				}
			});
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			if (!src.activeSelf) go.SetActive(false);
			map[src] = go;
			Transform st = src.transform;
			if (st.GetType() != typeof(Transform)) go.AddComponent(st.GetType());
			Transform t = go.transform;
			CopyFields(st, t, map);
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			map[st] = t;
			foreach (Component c in src.components.Skip(1))
			{
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.gameObject = go;
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in st.children)
			{
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform.parentValue = t;
				t.children.Add(cc.transform);
			}
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour)
				&& t != typeof(Transform) && t != typeof(object); t = t.BaseType)
			{
				// Every instance field is copied, private and non-serialized ones too, unlike
				// Unity, which copies only serialized fields and leaves the rest at their
				// defaults.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					f.SetValue(to, Map(f.GetValue(from), map));
				}
			}
		}

		static object Map(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			object mapped;
			if (map.TryGetValue(value, out mapped)) return mapped;
			if (value is Array a)
			{
				var na = (Array)a.Clone();
				for (int i = 0; i < na.Length; i++) na.SetValue(Map(a.GetValue(i), map), i);
				return na;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				var nl = (IList)Activator.CreateInstance(value.GetType());
				foreach (object o in list) nl.Add(Map(o, map));
				return nl;
			}
			return value;
		}
	}
}
