// Engine stand-in (not the real engine): plain physics over axis-aligned boxes. Rotation of a
// collider is ignored; bodies fall, move by their velocity and are pushed out of solid colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Collision also carries the collider, contact points and relative velocity. In this
	/// stub only gameObject is ever set.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parentLink) {
					Rigidbody rb = t.go.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		internal virtual void Box(out Vector3 min, out Vector3 max) { min = max = transform.position; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override void Box(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(s, center);
			Vector3 h = Vector3.Scale(new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)), size) * 0.5f;
			min = c - h;
			max = c + h;
		}
	}

	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1f, drag;
		public bool useGravity = true, isKinematic;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			switch (mode) {
				case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * force, mode); }
		/// <summary>Full force at the centre, falling off to none at the radius.</summary>
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 d = transform.position - (position - Vector3.up * upwardsModifier);
			float dist = Vector3.Distance(transform.position, position);
			if (radius > 0 && dist > radius) return;
			AddForce(d.normalized * (radius > 0 ? force * (1f - dist / radius) : force), mode);
		}
		public Vector3 GetRelativePointVelocity(Vector3 relativePoint)
		{
			return velocity + Vector3.Cross(angularVelocity, transform.rotation * (relativePoint - centerOfMass));
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		const float StepHeight = 0.25f, Touch = 0.01f;

		class Pair { public Collider a, b; public bool trigger; }
		static Dictionary<long, Pair> pairs = new Dictionary<long, Pair>();
		internal static void Clear() { pairs.Clear(); }

		static List<Collider> All(bool solidOnly)
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject g in Host.objects) {
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.components) {
					Collider col = c as Collider;
					if (col != null && col.enabled && !(solidOnly && col.isTrigger)) list.Add(col);
				}
			}
			return list;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
		}
		/// <summary>The nearest solid collider on the ray, leaving out one that holds the origin.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hit = new RaycastHit { distance = float.PositiveInfinity };
			// Only solid colliders are searched, so a trigger is never hit. Unity, with its
			// default Physics.queriesHitTriggers of true, also hits triggers.
			foreach (Collider c in All(true)) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 min, max;
				c.Box(out min, out max);
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				bool inside = true, miss = false;
				for (int i = 0; i < 3 && !miss; i++) {
					float o = ray.origin[i], d = ray.direction[i];
					inside &= o > min[i] + 1e-4f && o < max[i] - 1e-4f;
					if (Math.Abs(d) < 1e-8f) {
						miss = o < min[i] || o > max[i];
					} else {
						float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
						near = Math.Max(near, Math.Min(t1, t2));
						far = Math.Min(far, Math.Max(t1, t2));
					}
				}
				if (miss || inside || far < Math.Max(near, 0f)) continue;
				float dist = Math.Max(near, 0f);
				if (dist <= maxDistance && dist < hit.distance) {
					hit.collider = c;
					hit.distance = dist;
				}
			}
			return hit.collider != null;
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			// As in Raycast, triggers are left out here. Unity counts them by default.
			foreach (Collider c in All(true)) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 min, max;
				c.Box(out min, out max);
				Vector3 d = Vector3.zero;
				for (int i = 0; i < 3; i++) d[i] = Math.Max(0f, Math.Max(min[i] - position[i], position[i] - max[i]));
				if (d.magnitude <= radius) return true;
			}
			return false;
		}

		static float Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax, int i)
		{
			return Math.Min(amax[i], bmax[i]) - Math.Max(amin[i], bmin[i]);
		}

		internal static void Step(float dt)
		{
			List<Collider> all = All(false);
			int n = all.Count;
			Rigidbody[] body = new Rigidbody[n];
			Vector3[] min = new Vector3[n], max = new Vector3[n];
			HashSet<Rigidbody> bodies = new HashSet<Rigidbody>();
			for (int i = 0; i < n; i++) {
				body[i] = all[i].attachedRigidbody;
				if (body[i] != null) bodies.Add(body[i]);
			}
			foreach (Rigidbody rb in bodies) {
				if (rb.isKinematic || !rb.go.activeInHierarchy) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				if (rb.drag > 0) rb.velocity *= Math.Max(0f, 1f - rb.drag * dt);
				rb.transform.position += rb.velocity * dt;
				if (rb.angularVelocity != Vector3.zero) rb.transform.Rotate(rb.angularVelocity * (dt * Mathf.Rad2Deg), Space.World);
			}
			for (int i = 0; i < n; i++) all[i].Box(out min[i], out max[i]);

			// A moving body is pushed out of each solid collider it sinks into: up onto what is
			// no higher than a step, else along the axis of least overlap (sideways from a body).
			for (int i = 0; i < n; i++) {
				Rigidbody rb = body[i];
				if (rb == null || rb.isKinematic || all[i].isTrigger) continue;
				for (int j = 0; j < n; j++) {
					if (body[j] == rb || all[j].isTrigger) continue;
					Vector3 o = new Vector3(Overlap(min[i], max[i], min[j], max[j], 0), Overlap(min[i], max[i], min[j], max[j], 1), Overlap(min[i], max[i], min[j], max[j], 2));
					if (o.x <= 1e-5f || o.y <= 1e-5f || o.z <= 1e-5f) continue;
					int axis;
					float sign;
					if (body[j] == null && min[i].y > min[j].y && max[j].y - min[i].y <= StepHeight) {
						axis = 1;
						sign = 1f;
					} else {
						// Two bodies part sideways; they don't stack. A fixed box pushes down only a body
						// mostly under it, not one beside it on the floor.
						bool side = body[j] != null || (min[i].y + max[i].y > 2 * min[j].y && min[i].y + max[i].y < min[j].y + max[j].y);
						axis = o.x < o.z ? (o.x < o.y || side ? 0 : 1) : (o.z < o.y || side ? 2 : 1);
						sign = min[i][axis] + max[i][axis] >= min[j][axis] + max[j][axis] ? 1f : -1f;
					}
					Vector3 push = Vector3.zero;
					push[axis] = o[axis] * sign;
					rb.transform.position += push;
					for (int k = 0; k < n; k++) {
						if (body[k] == rb) { min[k] += push; max[k] += push; }
					}
					Vector3 v = rb.velocity;
					if (v[axis] * sign < 0) {
						Rigidbody other = body[j];
						if (other != null && !other.isKinematic) {
							// Two bodies: the speeds along the axis are shared by momentum.
							float u1 = v[axis], u2 = other.velocity[axis], m = rb.mass + other.mass;
							Vector3 ov = other.velocity;
							ov[axis] = (rb.mass * u1 + other.mass * u2 + rb.mass * 0.5f * (u1 - u2)) / m;
							other.velocity = ov;
							v[axis] = (rb.mass * u1 + other.mass * u2 + other.mass * 0.5f * (u2 - u1)) / m;
						} else {
							v[axis] = 0f;
						}
						rb.velocity = v;
					}
				}
			}

			// Only OnCollisionEnter, OnTriggerEnter and OnTriggerExit are ever sent from here.
			// Unity also sends OnCollisionStay, OnCollisionExit and OnTriggerStay.
			Dictionary<long, Pair> now = new Dictionary<long, Pair>();
			for (int i = 0; i < n; i++) {
				if (body[i] == null) continue;
				for (int j = 0; j < n; j++) {
					if (body[j] == body[i] || (body[j] != null && j < i)) continue;
					bool trigger = all[i].isTrigger || all[j].isTrigger;
					if (!trigger && body[i].isKinematic && (body[j] == null || body[j].isKinematic)) continue;
					float margin = trigger ? 0f : Touch;
					if (Overlap(min[i], max[i], min[j], max[j], 0) + margin <= 0 || Overlap(min[i], max[i], min[j], max[j], 1) + margin <= 0
						|| Overlap(min[i], max[i], min[j], max[j], 2) + margin <= 0) continue;
					int a = all[i].GetInstanceID(), b = all[j].GetInstanceID();
					now[((long)Math.Min(a, b) << 32) | (uint)Math.Max(a, b)] = new Pair { a = all[i], b = all[j], trigger = trigger };
				}
			}
			foreach (var p in now) {
				if (!pairs.ContainsKey(p.Key)) Enter(p.Value, true);
			}
			foreach (var p in pairs) {
				if (!now.ContainsKey(p.Key) && p.Value.trigger && p.Value.a && p.Value.b
					&& p.Value.a.gameObject.activeInHierarchy && p.Value.b.gameObject.activeInHierarchy) {
					Enter(p.Value, false);
				}
			}
			pairs = now;
		}

		static void Enter(Pair p, bool enter)
		{
			if (p.trigger) {
				string message = enter ? "OnTriggerEnter" : "OnTriggerExit";
				Tell(p.a, message, p.b);
				if (p.a && p.b) Tell(p.b, message, p.a);
			} else {
				Tell(p.a, "OnCollisionEnter", new Collision { gameObject = p.b.gameObject });
				if (p.a && p.b) Tell(p.b, "OnCollisionEnter", new Collision { gameObject = p.a.gameObject });
			}
		}
		static void Tell(Collider c, string message, object arg)
		{
			if (!c) return;
			Host.Message(c.gameObject, message, arg);
			Rigidbody rb = c.attachedRigidbody;
			if (rb != null && rb.gameObject != c.gameObject) Host.Message(rb.gameObject, message, arg);
		}
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point)
		{
			foreach (GameObject g in Host.objects) {
				if (g.destroyed || !g.activeInHierarchy) continue;
				BoxCollider2D c = g.GetComponent<BoxCollider2D>();
				if (c == null || !c.enabled) continue;
				Vector3 s = g.transform.lossyScale, p = g.transform.position;
				float hx = Math.Abs(c.size.x * s.x) / 2f, hy = Math.Abs(c.size.y * s.y) / 2f;
				if (Math.Abs(point.x - p.x) <= hx && Math.Abs(point.y - p.y) <= hy) return c;
			}
			return null;
		}
	}
}
