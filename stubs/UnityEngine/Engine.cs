// Stand-in for the Unity engine: the engine's own loop. Engine keeps the live objects, sends the
// messages of a frame, runs coroutines, destroys at the end of the frame and loads levels; Host is
// the part that the host program calls (HOST): build scenes and prefabs, run frames, reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>HOST: what the host program calls to build scenes and run the engine.</summary>
	public static class Host
	{
		/// <summary>Registers the builder of scene n, which Application.LoadLevel(n) runs.</summary>
		public static void Scene(int n, Action builder) { Engine.scenes[n] = builder; }

		/// <summary>
		/// Builds objects as the editor saved them: their Awake comes once the builder has set
		/// every field, as when a scene loads.
		/// </summary>
		public static void Build(Action builder)
		{
			bool wasBuilding = Engine.building;
			Engine.building = true;
			try {
				builder();
			} finally {
				Engine.building = wasBuilding;
			}
			if (!wasBuilding) {
				Engine.AwakeAll();
			}
		}

		/// <summary>Loads scene n at once, as the player does with the first scene.</summary>
		public static void Load(int n) { Engine.LoadLevel(n); }

		/// <summary>Makes the object a prefab: an asset outside the scene, live only in its copies.</summary>
		public static GameObject Prefab(GameObject go)
		{
			go.transform.root.gameObject.asset = true;
			return go;
		}

		/// <summary>Runs one frame.</summary>
		public static void Frame() { Engine.Frame(); }

		/// <summary>Runs frames for that many seconds of game time.</summary>
		public static void Run(float seconds)
		{
			int n = (int)Math.Round(seconds / Time.step);
			for (int i = 0; i < n; i++) {
				Engine.Frame();
			}
		}

		/// <summary>Forgets every object, scene, input and record, for a new run.</summary>
		public static void Reset() { Engine.Reset(); }

		/// <summary>The exceptions that scripts threw; the engine prints each and goes on, as Unity does.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		internal static void Fail(Exception e)
		{
			exceptions.Add(e);
			Console.WriteLine(e);
		}
	}

	internal static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> pendingDestroys = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		internal static bool building;
		internal static int levelToLoad = -1;
		static long nextOrder;

		internal static void Reset()
		{
			objects.Clear();
			pendingDestroys.Clear();
			coroutines.Clear();
			scenes.Clear();
			building = false;
			levelToLoad = -1;
			Time.frameCount = 0;
			Application.loaded = 0;
			Application.calls.Clear();
			Host.exceptions.Clear();
			AudioSource.played.Clear();
			Input.Reset();
			Physics.Reset();
			Random.seed = 0;
		}

		internal static void Register(GameObject go)
		{
			go.order = nextOrder++;
			objects.Add(go);
		}

		internal static List<GameObject> LiveObjects()
		{
			List<GameObject> live = new List<GameObject>();
			foreach (GameObject go in objects) {
				if (go.live) {
					live.Add(go);
				}
			}
			return live;
		}

		internal static List<MonoBehaviour> ActiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in LiveObjects()) {
				if (!go.activeInHierarchy) {
					continue;
				}
				foreach (Component c in go.components) {
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.destroyed) {
						list.Add(mb);
					}
				}
			}
			return list;
		}

		internal static void Awake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && !mb.awoken) {
				mb.awoken = true;
				Messages.Send(mb, "Awake", null, false);
			}
		}

		/// <summary>Awake for every behaviour of an active live object that has not had it yet.</summary>
		internal static void AwakeAll()
		{
			foreach (MonoBehaviour mb in ActiveBehaviours()) {
				if (mb.owner.live && mb.owner.activeInHierarchy && !mb.destroyed) {
					Awake(mb);
				}
			}
		}

		internal static void Frame()
		{
			Time.frameCount++;
			AwakeAll();
			bool more = true;
			while (more) {
				more = false;
				foreach (MonoBehaviour mb in ActiveBehaviours()) {
					if (!mb.started && mb.enabled && !mb.destroyed && mb.owner.activeInHierarchy) {
						mb.started = true;
						more = true;
						Messages.Send(mb, "Start", null, false);
					}
				}
			}
			Call("FixedUpdate");
			Physics.Step();
			Input.SendMouseMessages();
			Call("Update");
			RunCoroutines();
			Camera.UpdateVisibility();
			DestroyPending();
			Input.EndFrame();
			if (levelToLoad >= 0) {
				int n = levelToLoad;
				levelToLoad = -1;
				LoadLevel(n);
				DestroyPending();
			}
		}

		static void Call(string message)
		{
			foreach (MonoBehaviour mb in ActiveBehaviours()) {
				if (mb.started && mb.enabled && !mb.destroyed && mb.owner.activeInHierarchy) {
					Messages.Send(mb, message, null, false);
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done) {
					continue;
				}
				if (c.owner.destroyed || !c.owner.owner.live || !c.owner.owner.activeInHierarchy) {
					c.done = true;
					continue;
				}
				if (c.lastStep == Time.frameCount || Time.time < c.waitUntil || (c.waitFor != null && !c.waitFor.done)) {
					continue;
				}
				Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		/// <summary>Runs the routine to its next yield and notes what it waits for.</summary>
		static void Step(Coroutine c)
		{
			c.lastStep = Time.frameCount;
			c.waitFor = null;
			c.waitUntil = 0f;
			while (c.stack.Count > 0) {
				IEnumerator top = c.stack.Peek();
				bool moved = false;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Host.Fail(e);
					c.stack.Clear();
					break;
				}
				if (!moved) {
					c.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is WaitForSeconds) {
					c.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
					return;
				}
				if (y is Coroutine) {
					if (!((Coroutine)y).done) {
						c.waitFor = (Coroutine)y;
						return;
					}
					continue;
				}
				return;
			}
			c.done = true;
		}

		static void DestroyPending()
		{
			while (pendingDestroys.Count > 0) {
				Object[] list = pendingDestroys.ToArray();
				pendingDestroys.Clear();
				foreach (Object o in list) {
					DestroyNow(o);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) {
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null) {
				foreach (Transform child in go.transform.children.ToArray()) {
					DestroyNow(child.gameObject);
				}
				foreach (Component c in go.components.ToArray()) {
					DestroyComponent(c);
				}
				if ((object)go.transform.parentTransform != null) {
					go.transform.parentTransform.children.Remove(go.transform);
				}
				go.destroyed = true;
				objects.Remove(go);
			} else if (obj is Component) {
				DestroyComponent((Component)obj);
				((Component)obj).owner.components.Remove((Component)obj);
			} else {
				obj.destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) {
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && mb.awoken) {
				Messages.Send(mb, "OnDestroy", null, false);
			}
			c.destroyed = true;
		}

		/// <summary>
		/// Destroys every scene object not kept by DontDestroyOnLoad, then builds scene n as the
		/// host registered it.
		/// </summary>
		internal static void LoadLevel(int n)
		{
			foreach (GameObject go in LiveObjects()) {
				if ((object)go.transform.parentTransform == null && !go.keepOnLoad) {
					DestroyNow(go);
				}
			}
			Application.loaded = n;
			Action builder;
			if (scenes.TryGetValue(n, out builder)) {
				Host.Build(builder);
			} else {
				Debug.Log("Level " + n + " couldn't be loaded because it has not been added to the build settings.");
			}
		}
	}

	/// <summary>Finds a message's method by name on a behaviour's class and calls it.</summary>
	internal static class Messages
	{
		static Dictionary<KeyValuePair<Type, string>, MethodInfo[]> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			if (!cache.TryGetValue(key, out found)) {
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract) {
							list.Add(m);
						}
					}
					if (list.Count > 0) {
						break;
					}
				}
				found = list.ToArray();
				cache[key] = found;
			}
			return found;
		}

		/// <summary>
		/// Calls the method with the value when it takes one, else without it; an IEnumerator
		/// result runs as a coroutine. False when the class has no such method.
		/// </summary>
		internal static bool Send(MonoBehaviour mb, string name, object value, bool withValue)
		{
			MethodInfo[] methods = Find(mb.GetType(), name);
			if (methods.Length == 0) {
				return false;
			}
			MethodInfo chosen = null;
			foreach (MethodInfo m in methods) {
				ParameterInfo[] ps = m.GetParameters();
				if (withValue && ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) {
					chosen = m;
				}
			}
			if (chosen == null) {
				foreach (MethodInfo m in methods) {
					if (m.GetParameters().Length == 0) {
						chosen = m;
					}
				}
			}
			if (chosen == null) {
				chosen = methods[0];
			}
			object[] args = chosen.GetParameters().Length == 0 ? new object[0] : new object[] { value };
			object result = null;
			try {
				result = chosen.Invoke(mb, args);
			} catch (TargetInvocationException e) {
				Host.Fail(e.InnerException);
			}
			if (result is IEnumerator) {
				mb.StartCoroutine((IEnumerator)result);
			}
			return true;
		}
	}
}
