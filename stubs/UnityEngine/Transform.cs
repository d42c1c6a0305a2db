// Stand-in for the Unity engine: Transform, the position, rotation and scale of a game object in
// its parent's space, with the plain maths between local and world space.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = new Vector3(1f, 1f, 1f);
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 position {
			get { return (object)parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = (object)parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return (object)parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		/// <summary>
		/// Each axis here is the product of the local scales up the chain, and rotations are left
		/// out; Unity's lossyScale differs from this when a rotated child sits under a parent that
		/// is scaled unevenly.
		/// </summary>
		internal Vector3 lossyScale {
			get { return (object)parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		internal Transform root {
			get { return (object)parentTransform == null ? this : parentTransform.root; }
		}

		/// <summary>Setting the parent keeps the world position, rotation and, where it can, scale.</summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				Vector3 s = lossyScale;
				if ((object)parentTransform != null) {
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if ((object)value != null) {
					value.children.Add(this);
					Vector3 ps = value.lossyScale;
					// An axis on which the new parent's world scale is 0 keeps its old local
					// scale, so the world scale on that axis is not kept.
					localScl = new Vector3(ps.x != 0f ? s.x / ps.x : localScl.x, ps.y != 0f ? s.y / ps.y : localScl.y, ps.z != 0f ? s.z / ps.z : localScl.z);
				} else {
					localScl = s;
				}
				position = p;
				rotation = r;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = localPos + localRot * Vector3.Scale(localScl, p);
			return (object)parentTransform == null ? q : parentTransform.TransformPoint(q);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = (object)parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			return Unscale(Quaternion.Inverse(localRot) * (q - localPos));
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		/// <summary>A vector with the scales applied, from local to world space and back.</summary>
		internal Vector3 TransformVector(Vector3 v)
		{
			Vector3 q = localRot * Vector3.Scale(localScl, v);
			return (object)parentTransform == null ? q : parentTransform.TransformVector(q);
		}

		internal Vector3 InverseTransformVector(Vector3 v)
		{
			Vector3 q = (object)parentTransform == null ? v : parentTransform.InverseTransformVector(v);
			return Unscale(Quaternion.Inverse(localRot) * q);
		}

		Vector3 Unscale(Vector3 v)
		{
			return new Vector3(localScl.x != 0f ? v.x / localScl.x : 0f, localScl.y != 0f ? v.y / localScl.y : 0f, localScl.z != 0f ? v.z / localScl.z : 0f);
		}

		/// <summary>Turns around an axis of this transform's own space.</summary>
		public void Rotate(Vector3 axis, float angle) { localRot = localRot * Quaternion.AngleAxis(angle, axis); }

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(xAngle, yAngle, zAngle, Space.Self); }

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			if (relativeTo == Space.Self) {
				localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle);
			} else {
				rotation = Quaternion.Euler(xAngle, yAngle, zAngle) * rotation;
			}
		}

		/// <summary>A child by name, or a path of names such as "Arm/Hand".</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform child in t.children) {
					if (!child.destroyed && child.gameObject.name == part) {
						next = child;
						break;
					}
				}
				if ((object)next == null) {
					return null;
				}
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
