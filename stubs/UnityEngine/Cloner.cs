// Stand-in for the Unity engine: Instantiate's copy of a hierarchy. Like Unity's serialization it
// copies the serialized fields only (public ones not marked NonSerialized, with their arrays,
// lists and [Serializable] classes copied by value), and points references into the original
// hierarchy at the matching clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Copies a game object's hierarchy for Instantiate. CloneHierarchy builds the new objects and
	/// components and maps each original to its copy. CopyFields then fills each copy's serialized
	/// fields, pointing references into the original hierarchy at their clones. Last, the root is
	/// placed and its behaviours are awoken.
	/// </summary>
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject;
			if ((object)source == null) {
				source = ((Component)original).gameObject;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject root = CloneHierarchy(source, map, sources);
			root.name = source.name + "(Clone)";
			foreach (Component c in sources) {
				CopyFields(c, map[c], map);
			}
			root.transform.position = position;
			root.transform.rotation = rotation;
			if (root.live && !Engine.building) {
				foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(false)) {
					Engine.Awake(mb);
				}
			}
			return map[original];
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject clone = new GameObject(source.name);
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.activeSelf = source.activeSelf;
			map[source] = clone;
			foreach (Component c in source.components) {
				if (c.destroyed) {
					continue;
				}
				Component copy;
				if (c is Transform) {
					copy = clone.transform;
				} else {
					copy = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.owner = clone;
					clone.components.Add(copy);
				}
				map[c] = copy;
				sources.Add(c);
			}
			foreach (Transform child in source.transform.children) {
				if (child.destroyed) {
					continue;
				}
				GameObject childClone = CloneHierarchy(child.gameObject, map, sources);
				childClone.transform.parentTransform = clone.transform;
				clone.transform.children.Add(childClone.transform);
			}
			return clone;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// Non-public fields of script classes are skipped here even when marked
					// SerializeField, which Unity does copy.
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || (!engine && !f.IsPublic) || !Serialized(f.FieldType)) {
						continue;
					}
					f.SetValue(target, Copy(f.GetValue(source), map));
				}
			}
		}

		static bool Serialized(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) {
				return true;
			}
			if (type.IsArray) {
				return type.GetArrayRank() == 1 && !type.GetElementType().IsArray && Serialized(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				return Serialized(type.GetGenericArguments()[0]);
			}
			if (type.IsValueType && type.Assembly == typeof(Object).Assembly) {
				return true;
			}
			return !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
		}

		static object Copy(object value, Dictionary<Object, Object> map)
		{
			if (value == null) {
				return null;
			}
			Type type = value.GetType();
			if (value is Object) {
				Object mapped;
				return map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			if (type.IsPrimitive || type.IsEnum || value is string || (type.IsValueType && type.Assembly == typeof(Object).Assembly)) {
				return value;
			}
			if (type.IsArray) {
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++) {
					copy.SetValue(Copy(source.GetValue(i), map), i);
				}
				return copy;
			}
			if (value is IList) {
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object o in (IList)value) {
					copy.Add(Copy(o, map));
				}
				return copy;
			}
			object target = type.IsValueType ? value : Activator.CreateInstance(type, true);
			CopyFields(value, target, map);
			return target;
		}
	}
}
