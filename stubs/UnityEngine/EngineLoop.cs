// Stand-in for the Unity engine's player loop: the host-side driver. The engine itself is not
// here; the host (examples/Host, or a test) builds a scene's objects, then steps frames with
// EngineLoop.Step, which runs Start, Update, coroutines, LateUpdate, the delayed destroys and a
// scene load asked for during the frame, as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int deferDepth;
		static string pendingScene;

		/// <summary>Builds the content of a scene that SceneManager.LoadScene loaded, by its name.</summary>
		public static Action<string> SceneBuilder;

		/// <summary>Forgets every object and resets time, input and the active scene.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear();
			coroutines.Clear();
			destroys.Clear();
			pendingAwake.Clear();
			deferDepth = 0;
			pendingScene = null;
			Time.Reset();
			Input.Reset();
			Application.Reset();
			SceneManager.activeName = "";
		}

		/// <summary>Makes a prefab: an object outside the scene, which only Instantiate brings in.</summary>
		public static GameObject Prefab(string name)
		{
			var go = new GameObject(name, false);
			go.isAsset = true;
			return go;
		}

		/// <summary>Makes <paramref name="name"/> the active scene and lets build create its objects;
		/// their Awake and OnEnable run once all of them exist, as on a scene load.</summary>
		public static void LoadScene(string name, Action build)
		{
			UnloadScene();
			SceneManager.activeName = name;
			Defer(build);
		}

		public static void Step() { Step(1); }
		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		static void Frame()
		{
			// No FixedUpdate or physics step runs, unlike Unity's loop; collisions and triggers
			// come only from the host.
			Time.Advance();
			Input.BeginFrame();
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!mb.started && Live(mb))
				{
					mb.started = true;
					Call(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Live(mb)) Call(mb, "Update");
			foreach (Coroutine co in coroutines.ToList()) Resume(co);
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Live(mb)) Call(mb, "LateUpdate");
			// OnGUI runs once a frame here; Unity calls it once for each GUI event, often more
			// than once a frame.
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Live(mb)) Call(mb, "OnGUI");
			foreach (var d in destroys.ToList())
			{
				if (d.Value > Time.time) continue;
				destroys.Remove(d);
				DestroyNow(d.Key);
			}
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name, () => { if (SceneBuilder != null) SceneBuilder(name); });
			}
		}

		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

		static List<MonoBehaviour> Behaviours()
		{
			return objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		internal static void RequestScene(string name) { pendingScene = name; }

		static void UnloadScene()
		{
			foreach (GameObject go in Roots().Where(g => !g.keptOnLoad).ToList()) DestroyNow(go);
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> AllObjects()
		{
			return objects.Where(g => !g.destroyed && !g.transform.root.gameObject.isAsset);
		}
		internal static IEnumerable<GameObject> Roots() { return AllObjects().Where(g => g.transform.parent == null); }
		internal static IEnumerable<Component> AllComponents(bool includeInactive)
		{
			return AllObjects().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components);
		}

		/// <summary>Runs build with Awake held back until every object it makes exists.</summary>
		internal static void Defer(Action build)
		{
			deferDepth++;
			try { build(); }
			finally { deferDepth--; }
			if (deferDepth > 0) return;
			List<MonoBehaviour> list = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (MonoBehaviour mb in list) Wake(mb);
		}

		internal static void ComponentAdded(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			if (deferDepth > 0) pendingAwake.Add(mb);
			else Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true).ToList())
			{
				if (active && mb.gameObject.activeInHierarchy)
				{
					if (deferDepth > 0) pendingAwake.Add(mb);
					else Wake(mb);
				}
				else if (!active && mb.awoken && mb.enabled)
				{
					StopCoroutines(mb);
					Call(mb, "OnDisable");
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			var mb = b as MonoBehaviour;
			if (mb == null || !mb.gameObject.activeInHierarchy) return;
			if (value) Wake(mb);
			else if (mb.awoken) Call(mb, "OnDisable");
		}

		internal static void ScheduleDestroy(Object obj, float when)
		{
			destroys.Add(new KeyValuePair<Object, float>(obj, when));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToList()) DestroyComponent(c);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
			}
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb != null && mb.awoken)
			{
				if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
			}
			if (mb != null) StopCoroutines(mb);
			c.destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine(owner, routine);
			coroutines.Add(co);
			Resume(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner)) co.stopped = true;
		}

		static void Resume(Coroutine co)
		{
			while (true)
			{
				if (co.stopped || co.owner.destroyed || co.stack.Count == 0)
				{
					coroutines.Remove(co);
					return;
				}
				if (co.waitUntil > Time.time) return;
				IEnumerator top = co.stack.Peek();
				if (!top.MoveNext())
				{
					co.stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is WaitForSeconds w) { co.waitUntil = Time.time + w.seconds; return; }
				if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
				// Any other yielded value, a Coroutine included, resumes on the next frame; Unity
				// waits for a yielded Coroutine to finish.
				return;
			}
		}

		/// <summary>Calls a method found by name, public or not, declared or inherited, as the engine does.</summary>
		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null) return;
			object result;
			// An exception from a script stops the frame here; Unity logs it and goes on with the
			// other scripts.
			try { result = m.Invoke(mb, null); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			// Any called method returning IEnumerator starts as a coroutine, Update and Awake
			// included; Unity allows this for Start but not for those.
			if (result is IEnumerator routine) mb.StartCoroutine(routine);
		}

		static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
			{
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
					null, Type.EmptyTypes, null);
			}
			methods[key] = m;
			return m;
		}
	}
}
