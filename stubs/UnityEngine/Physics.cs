// Stand-in for the Unity engine: plain physics. Colliders are boxes, spheres, meshes and character
// capsules in world space; rays and lines are cast against them; rigidbodies fall under gravity and
// stop on colliders; trigger and collision messages go out as overlaps begin and end.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		int mask;

		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		static readonly Dictionary<string, int> userLayers = new Dictionary<string, int>();

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { LayerMask m = new LayerMask(); m.mask = i; return m; }

		/// <summary>HOST: names a user layer (8 to 31), as the project's tag manager does.</summary>
		public static void SetLayerName(int layer, string name) { userLayers[name] = layer; }

		public static int NameToLayer(string layerName)
		{
			int i = Array.IndexOf(names, layerName);
			int user;
			return i >= 0 && layerName != "" ? i : userLayers.TryGetValue(layerName, out user) ? user : -1;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public int triangleIndex;
		public Vector3 barycentricCoordinate;
		internal Collider hitCollider;

		public Collider collider { get { return hitCollider; } }
		public Rigidbody rigidbody { get { return hitCollider != null ? hitCollider.attachedRigidbody : null; } }
		public Transform transform { get { return hitCollider != null ? hitCollider.transform : null; } }
	}

	/// <summary>
	/// Carries only the other object and the relative velocity; Unity's Collision also offers
	/// contacts, collider, rigidbody and impulse, which this stub lacks.
	/// </summary>
	public class Collision
	{
		internal GameObject other;
		internal Vector3 velocity;

		public GameObject gameObject { get { return other; } }
		public Vector3 relativeVelocity { get { return velocity; } }
	}

	public class Rigidbody : Component
	{
		[NonSerialized] public Vector3 velocity;
		public bool isKinematic;
		/// <summary>HOST: falls under Physics.gravity when true.</summary>
		public bool useGravity = true;
		/// <summary>An impulse on a body of unit mass: the velocity changes by the force; it doesn't spin.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			// The mode argument is ignored, and the velocity changes by the whole force. Unity
			// divides by mass, scales by the time step for ForceMode.Force and Acceleration, and
			// adds spin when the position is off the centre of mass.
			if (!isKinematic) {
				velocity += force;
			}
		}
	}

	public class Collider : Component
	{
		/// <summary>HOST: a trigger sends trigger messages and stops nothing.</summary>
		public bool isTrigger;

		internal Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; (object)t != null; t = t.parent) {
					Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
					if (r != null) {
						return r;
					}
				}
				return null;
			}
		}

		/// <summary>The world-space box around the collider; false when it has no shape.</summary>
		internal virtual bool Bounds(out Vector3 min, out Vector3 max)
		{
			min = max = transform.position;
			return false;
		}

		/// <summary>The first point where the ray enters the collider; a ray that starts inside does not hit it.</summary>
		internal virtual bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 min, max;
			if (!Bounds(out min, out max)) {
				return false;
			}
			return Physics.Slab(origin, direction, (min + max) / 2f, (max - min) / 2f, maxDistance, out hit.distance, out hit.normal) && Hit(origin, direction, ref hit);
		}

		internal bool Hit(Vector3 origin, Vector3 direction, ref RaycastHit hit)
		{
			hit.point = origin + direction * hit.distance;
			hit.hitCollider = this;
			return true;
		}

		internal static void Corners(Transform t, Vector3 center, Vector3 half, out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			for (int i = 0; i < 8; i++) {
				Vector3 corner = center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
				Vector3 p = t.TransformPoint(corner);
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
		}
	}

	/// <summary>HOST: a box, size in the object's own space around center.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);

		internal override bool Bounds(out Vector3 min, out Vector3 max)
		{
			Corners(transform, center, size / 2f, out min, out max);
			return true;
		}

		internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 localOrigin = transform.InverseTransformPoint(origin);
			Vector3 localDirection = transform.InverseTransformVector(direction);
			Vector3 localNormal;
			if (!Physics.Slab(localOrigin, localDirection, center, size / 2f, maxDistance, out hit.distance, out localNormal)) {
				return false;
			}
			hit.normal = transform.TransformDirection(localNormal);
			return Hit(origin, direction, ref hit);
		}
	}

	/// <summary>HOST: a sphere, radius in the object's own space around center.</summary>
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		float worldRadius {
			get {
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override bool Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.TransformPoint(center);
			Vector3 r = new Vector3(worldRadius, worldRadius, worldRadius);
			min = c - r;
			max = c + r;
			return true;
		}

		internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 c = transform.TransformPoint(center);
			float r = worldRadius;
			Vector3 m = origin - c;
			float b = Vector3.Dot(m, direction);
			float q = Vector3.Dot(m, m) - r * r;
			float disc = b * b - q;
			if (q <= 0f || b > 0f || disc < 0f) {
				return false;
			}
			hit.distance = -b - (float)Math.Sqrt(disc);
			if (hit.distance > maxDistance) {
				return false;
			}
			Hit(origin, direction, ref hit);
			hit.normal = (hit.point - c).normalized;
			return true;
		}
	}

	/// <summary>The triangles of its mesh; rays meet them from either side.</summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override bool Bounds(out Vector3 min, out Vector3 max)
		{
			min = max = transform.position;
			if (sharedMesh == null || sharedMesh.vertexArray.Length == 0) {
				return false;
			}
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			foreach (Vector3 v in sharedMesh.vertexArray) {
				Vector3 p = transform.TransformPoint(v);
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
			return true;
		}

		internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			if (sharedMesh == null) {
				return false;
			}
			Vector3[] v = sharedMesh.vertexArray;
			int[] t = sharedMesh.triangleArray;
			bool found = false;
			for (int i = 0; i + 2 < t.Length; i += 3) {
				Vector3 a = transform.TransformPoint(v[t[i]]), b = transform.TransformPoint(v[t[i + 1]]), c = transform.TransformPoint(v[t[i + 2]]);
				Vector3 e1 = b - a, e2 = c - a;
				Vector3 p = Vector3.Cross(direction, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1e-9f) {
					continue;
				}
				Vector3 s = origin - a;
				float u = Vector3.Dot(s, p) / det;
				Vector3 qv = Vector3.Cross(s, e1);
				float w = Vector3.Dot(direction, qv) / det;
				float d = Vector3.Dot(e2, qv) / det;
				// Unity's raycasts skip back faces of mesh colliders by default
				// (Physics.queriesHitBackfaces is false); here a back face is hit too, and its
				// normal is flipped to face the ray.
				if (u < 0f || w < 0f || u + w > 1f || d < 0f || d > maxDistance || (found && d >= hit.distance)) {
					continue;
				}
				found = true;
				hit.distance = d;
				hit.triangleIndex = i / 3;
				hit.barycentricCoordinate = new Vector3(1f - u - w, u, w);
				Vector3 n = Vector3.Cross(e1, e2).normalized;
				hit.normal = Vector3.Dot(n, direction) > 0f ? -n : n;
			}
			return found && Hit(origin, direction, ref hit);
		}
	}

	/// <summary>An upright capsule (here its box) that Move slides out of the colliders it runs into.</summary>
	public class CharacterController : Collider
	{
		/// <summary>HOST: the capsule, in the object's own space.</summary>
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		[NonSerialized] bool grounded;

		public bool isGrounded { get { return grounded; } }

		internal override bool Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.lossyScale;
			Vector3 c = transform.TransformPoint(center);
			Vector3 half = new Vector3(radius * Math.Abs(s.x), height / 2f * Math.Abs(s.y), radius * Math.Abs(s.z));
			min = c - half;
			max = c + half;
			return true;
		}

		/// <summary>Moves by motion, then out of every solid collider it overlaps; grounded when pushed up.</summary>
		public void Move(Vector3 motion)
		{
			// Unity's Move returns CollisionFlags and applies skinWidth, stepOffset and
			// slopeLimit. This one returns nothing, jumps by the whole motion at once, then pushes
			// out of overlaps box against box.
			transform.position += motion;
			grounded = false;
			foreach (Collider other in Physics.Colliders()) {
				if (other.isTrigger || other.transform.root == transform.root) {
					continue;
				}
				Vector3 push;
				if (Physics.Penetration(this, other, out push)) {
					transform.position += push;
					if (push.y > 0f) {
						grounded = true;
					}
				}
			}
		}
	}

	public static class Physics
	{
		internal const int DefaultRaycastLayers = ~(1 << 2);
		static readonly Vector3 defaultGravity = new Vector3(0f, -9.81f, 0f);
		public static Vector3 gravity = defaultGravity;
		static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
		static HashSet<KeyValuePair<Collider, Collider>> triggering = new HashSet<KeyValuePair<Collider, Collider>>();

		internal static void Reset()
		{
			gravity = defaultGravity;
			touching.Clear();
			triggering.Clear();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			RaycastHit hit;
			return Cast(origin, direction, distance, layerMask, false, out hit);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Cast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers, false, out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(origin, direction, distance, layerMask, false, out hitInfo);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			RaycastHit hit;
			return Cast(start, end - start, (end - start).magnitude, layerMask, false, out hit);
		}

		/// <summary>The nearest hit among the live colliders on the mask's layers; triggers only when asked.</summary>
		internal static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, bool triggers, out RaycastHit best)
		{
			best = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) {
				return false;
			}
			bool found = false;
			foreach (Collider c in Colliders()) {
				// Unity's raycasts hit triggers by default (Physics.queriesHitTriggers is true).
				// Here every Raycast and Linecast overload passes false, so triggers are never hit
				// through them.
				if ((c.isTrigger && !triggers) || (layerMask & (1 << c.gameObject.layer)) == 0) {
					continue;
				}
				RaycastHit hit;
				if (c.Raycast(origin, dir, maxDistance, out hit) && (!found || hit.distance < best.distance)) {
					best = hit;
					found = true;
				}
			}
			return found;
		}

		/// <summary>Ray against a box given by its center and half sizes: the entering distance and face normal.</summary>
		internal static bool Slab(Vector3 origin, Vector3 direction, Vector3 center, Vector3 half, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
			int axis = 0;
			bool inside = true;
			for (int i = 0; i < 3; i++) {
				float o = Get(origin, i) - Get(center, i), d = Get(direction, i), h = Math.Abs(Get(half, i));
				if (Math.Abs(o) > h) {
					inside = false;
				}
				if (Math.Abs(d) < 1e-12f) {
					if (Math.Abs(o) > h) {
						return false;
					}
					continue;
				}
				float t1 = (-h - o) / d, t2 = (h - o) / d;
				if (t1 > t2) {
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				if (t1 > tNear) {
					tNear = t1;
					axis = i;
				}
				tFar = Math.Min(tFar, t2);
			}
			if (inside || tNear > tFar || tNear < 0f || tNear > maxDistance) {
				return false;
			}
			distance = tNear;
			normal = Set(axis, Get(direction, axis) > 0f ? -1f : 1f);
			return true;
		}

		static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
		static Vector3 Set(int i, float f) { return i == 0 ? new Vector3(f, 0f, 0f) : i == 1 ? new Vector3(0f, f, 0f) : new Vector3(0f, 0f, f); }

		internal static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in (Collider[])Object.FindObjectsOfType(typeof(Collider))) {
				list.Add(c);
			}
			return list;
		}

		/// <summary>How far a must move, along the axis of least overlap, to leave b; false when they don't overlap.</summary>
		internal static bool Penetration(Collider a, Collider b, out Vector3 push)
		{
			push = Vector3.zero;
			Vector3 aMin, aMax, bMin, bMax;
			if (!a.Bounds(out aMin, out aMax) || !b.Bounds(out bMin, out bMax)) {
				return false;
			}
			float best = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float up = Get(bMax, i) - Get(aMin, i), down = Get(aMax, i) - Get(bMin, i);
				if (up <= 0f || down <= 0f) {
					return false;
				}
				if (up < best) {
					best = up;
					push = Set(i, up);
				}
				if (down < best) {
					best = down;
					push = Set(i, -down);
				}
			}
			return true;
		}

		/// <summary>
		/// One physics step: rigidbodies fall and stop on solid colliders, with OnCollisionEnter as
		/// a contact begins; OnTriggerEnter/Exit as a trigger and a collider that moves (one with a
		/// rigidbody or a character controller) begin or end overlapping.
		/// </summary>
		internal static void Step()
		{
			List<Collider> colliders = Colliders();
			HashSet<KeyValuePair<Collider, Collider>> nowTouching = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Rigidbody body in (Rigidbody[])Object.FindObjectsOfType(typeof(Rigidbody))) {
				if (body.isKinematic) {
					continue;
				}
				if (body.useGravity) {
					body.velocity += gravity * Time.deltaTime;
				}
				body.transform.position += body.velocity * Time.deltaTime;
				foreach (Collider mine in body.GetComponentsInChildren<Collider>()) {
					if (mine.isTrigger) {
						continue;
					}
					foreach (Collider other in colliders) {
						Vector3 push;
						if (other.isTrigger || other.attachedRigidbody == body || !Penetration(mine, other, out push)) {
							continue;
						}
						body.transform.position += push;
						Vector3 n = push.normalized;
						Rigidbody otherBody = other.attachedRigidbody;
						Vector3 relative = body.velocity - (otherBody != null ? otherBody.velocity : Vector3.zero);
						// Only the velocity into the surface is removed. There is no bounce,
						// friction or physic material, and the other body is never pushed, unlike
						// Unity's solver.
						if (Vector3.Dot(body.velocity, n) < 0f) {
							body.velocity -= n * Vector3.Dot(body.velocity, n);
						}
						KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(mine, other);
						nowTouching.Add(pair);
						// Only OnCollisionEnter is sent. Unity also sends OnCollisionStay and
						// OnCollisionExit, which this step never does.
						if (!touching.Contains(pair)) {
							Collision toOther = new Collision();
							toOther.other = body.gameObject;
							toOther.velocity = relative;
							Collision toBody = new Collision();
							toBody.other = other.gameObject;
							toBody.velocity = relative;
							body.SendMessage("OnCollisionEnter", toBody, SendMessageOptions.DontRequireReceiver);
							other.SendMessage("OnCollisionEnter", toOther, SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
			touching = nowTouching;

			colliders = Colliders();
			HashSet<KeyValuePair<Collider, Collider>> nowTriggering = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Collider trigger in colliders) {
				if (!trigger.isTrigger) {
					continue;
				}
				foreach (Collider other in colliders) {
					if (other == trigger || other.gameObject == trigger.gameObject || (other.isTrigger && other.gameObject.order < trigger.gameObject.order)
						|| (!Moves(trigger) && !Moves(other))) {
						continue;
					}
					Vector3 push;
					if (Penetration(trigger, other, out push)) {
						KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(trigger, other);
						nowTriggering.Add(pair);
						// Unity also sends OnTriggerStay on each step while two colliders overlap;
						// here only Enter and Exit messages go out.
						if (!triggering.Contains(pair)) {
							trigger.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
							other.SendMessage("OnTriggerEnter", trigger, SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
			foreach (KeyValuePair<Collider, Collider> pair in triggering) {
				if (!nowTriggering.Contains(pair) && pair.Key && pair.Value && pair.Key.gameObject.active && pair.Value.gameObject.active) {
					pair.Key.SendMessage("OnTriggerExit", pair.Value, SendMessageOptions.DontRequireReceiver);
					pair.Value.SendMessage("OnTriggerExit", pair.Key, SendMessageOptions.DontRequireReceiver);
				}
			}
			triggering = nowTriggering;
		}

		static bool Moves(Collider c) { return c is CharacterController || c.attachedRigidbody != null; }
	}
}
