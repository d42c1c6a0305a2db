// Stand-in for the Unity engine: Object, the base of everything the engine owns, with its
// "exists and not destroyed" equality, Instantiate, Destroy and the lookups over live objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal string objectName = "";
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal bool destroyPending;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		/// <summary>A destroyed object equals null, as in Unity.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>
		/// Clones a game object (or the game object of a component) with its whole hierarchy and
		/// the serialized fields of every component; references into the original hierarchy point
		/// at the matching clones. Other objects are copied field by field.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, position, rotation);
		}

		/// <summary>Removes the object at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj == null || obj.destroyPending) {
				return;
			}
			obj.destroyPending = true;
			Engine.pendingDestroys.Add(obj);
		}

		public static void DestroyObject(Object obj) { Destroy(obj); }

		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		/// <summary>The root game object survives Application.LoadLevel.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) {
				go = ((Component)target).gameObject;
			}
			if ((object)go != null) {
				go.transform.root.gameObject.keepOnLoad = true;
			}
		}

		/// <summary>Live objects of that type on active game objects, in an array of that type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.LiveObjects()) {
				if (!go.activeInHierarchy) {
					continue;
				}
				if (type.IsInstanceOfType(go)) {
					found.Add(go);
				}
				foreach (Component c in go.components) {
					if (!c.destroyed && type.IsInstanceOfType(c)) {
						found.Add(c);
					}
				}
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) {
				result.SetValue(found[i], i);
			}
			return (Object[])result;
		}
	}
}
