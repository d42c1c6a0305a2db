// Stand-in for the Unity engine: GameObject, a named, tagged, layered holder of components in the
// transform hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelf = true;
		[NonSerialized] internal bool asset;
		[NonSerialized] internal bool keepOnLoad;
		[NonSerialized] internal long order;
		[NonSerialized] Transform cachedTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			cachedTransform = new Transform();
			cachedTransform.owner = this;
			components.Add(cachedTransform);
			Engine.Register(this);
		}

		public Transform transform { get { return cachedTransform; } }

		/// <summary>Get: active here and in every parent. Set: this object's own flag.</summary>
		public bool active {
			get { return activeInHierarchy; }
			set { activeSelf = value; }
		}

		internal bool activeInHierarchy {
			get {
				Transform p = transform.parent;
				return activeSelf && ((object)p == null || p.gameObject.activeInHierarchy);
			}
		}

		/// <summary>In the scene: not destroyed and not part of a prefab asset.</summary>
		internal bool live { get { return !destroyed && !transform.root.gameObject.asset; } }

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.owner = this;
			components.Add(c);
			if (live && activeInHierarchy && !Engine.building) {
				Engine.Awake(c);
			}
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) {
				if (!c.destroyed && type.IsInstanceOfType(c)) {
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		internal Component GetComponent(string type)
		{
			foreach (Component c in components) {
				if (!c.destroyed && c.GetType().Name == type) {
					return c;
				}
			}
			return null;
		}

		/// <summary>This object first, then its children depth first; active objects only.</summary>
		public T GetComponentInChildren<T>() where T : Component
		{
			if (!activeInHierarchy) {
				return null;
			}
			T found = GetComponent<T>();
			if ((object)found != null) {
				return found;
			}
			foreach (Transform child in transform.children) {
				found = child.gameObject.GetComponentInChildren<T>();
				if ((object)found != null) {
					return found;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		internal T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive) where T : Component
		{
			if (!includeInactive && !activeInHierarchy) {
				return;
			}
			foreach (Component c in components) {
				if (!c.destroyed && c is T) {
					found.Add((T)c);
				}
			}
			foreach (Transform child in transform.children) {
				child.gameObject.Collect(found, includeInactive);
			}
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		/// <summary>
		/// Calls the method of that name on every MonoBehaviour of this object, with the value or,
		/// when it takes no parameter, without it; one that returns IEnumerator runs as a
		/// coroutine. Inactive objects get no messages.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) {
				return;
			}
			bool received = false;
			foreach (Component c in components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.destroyed && Messages.Send(mb, methodName, value, true)) {
					received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.Log("SendMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>A live, active object by name, or by a path from the root such as "/Avatar".</summary>
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in Engine.LiveObjects()) {
				if (go.activeInHierarchy && go.Matches(path, rooted)) {
					return go;
				}
			}
			return null;
		}

		bool Matches(string[] path, bool rooted)
		{
			Transform t = transform;
			for (int i = path.Length - 1; i >= 0; i--) {
				if ((object)t == null || t.gameObject.name != path[i]) {
					return false;
				}
				t = t.parent;
			}
			return !rooted || (object)t == null;
		}
	}
}
