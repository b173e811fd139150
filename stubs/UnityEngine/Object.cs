// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Transform, Behaviour, MonoBehaviour). Not the engine: it keeps the objects of the loaded scene,
// runs the MonoBehaviour lifecycle by method name when the host steps frames (see EngineLoop),
// and follows the engine's null rules for destroyed objects. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objName;

		public virtual string name { get { return objName; } set { objName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Prints the short type name, as in "Cube (GameObject)"; Unity prints the full one, "Cube
		/// (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		/// <summary>
		/// Unity gives each live object a distinct ID; the hash code used here carries no such
		/// guarantee, so two objects may share an ID.
		/// </summary>
		public int GetInstanceID() { return base.GetHashCode(); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, null, position, rotation);
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			EngineLoop.ScheduleDestroy(obj, Time.time + t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root of any child passed in; Unity keeps only root objects this way and,
			// for a child object, only logs a warning.
			if (go != null) go.transform.root.gameObject.keptOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			return EngineLoop.AllComponents(false).FirstOrDefault(c => type.IsInstanceOfType(c));
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			return EngineLoop.AllComponents(includeInactive).OfType<T>().ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keptOnLoad, isAsset;
		bool activeSelfValue = true;
		/// <summary>
		/// Any string is taken as a tag here; Unity throws on setting a tag that is not defined in
		/// the project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			if (register) EngineLoop.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get { return activeSelfValue && (transform.parent == null ? !isAsset : transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == activeSelfValue) return;
			bool before = activeInHierarchy;
			activeSelfValue = value;
			if (before != activeInHierarchy) EngineLoop.ActiveChanged(this, activeInHierarchy);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c;
			if (typeof(Transform).IsAssignableFrom(type))
			{
				// A RectTransform replaces the plain Transform, as on a UI object.
				Transform old = transform;
				Transform t = (Transform)Activator.CreateInstance(type);
				t.gameObject = this;
				t.CopyFrom(old);
				components[0] = t;
				return t;
			}
			c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			EngineLoop.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.components.OfType<T>());
			foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, list);
		}

		/// <summary>An active object by name, or by a path from a root ("A/B").</summary>
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				foreach (GameObject root in EngineLoop.Roots())
				{
					if (root.name != path.Substring(0, slash)) continue;
					Transform t = root.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return EngineLoop.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineLoop.AllObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		internal void CopyFrom(Transform other)
		{
			localPosition = other.localPosition;
			localScale = other.localScale;
			localRotation = other.localRotation;
			parentValue = other.parentValue;
			if (parentValue != null) parentValue.children[parentValue.children.IndexOf(other)] = this;
			children.AddRange(other.children);
			foreach (Transform c in children) c.parentValue = this;
		}

		public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
		public int childCount { get { return children.Count; } }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (wasActive != gameObject.activeInHierarchy) EngineLoop.ActiveChanged(gameObject, !wasActive);
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		/// <summary>A direct child by name, or a path of children ("A/B"); inactive ones too.</summary>
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 ps = parentValue == null ? Vector3.one : parentValue.lossyScale;
				return Vector3.Scale(ps, localScale);
			}
		}
		public Quaternion rotation
		{
			get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		public Vector3 position
		{
			get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
			set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (value == enabledValue) return;
				enabledValue = value;
				EngineLoop.EnabledChanged(this, value);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal float waitUntil;
		internal bool stopped;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
