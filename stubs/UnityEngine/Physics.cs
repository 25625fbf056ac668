// Stand-in for the Unity engine (UnityEngine): a plain physics — box colliders, a rigidbody integrator with
// gravity and push-out against solid colliders, trigger and collision enter messages, raycasts and layer masks.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

	public abstract class Collider : Component {
		[SerializeField] bool m_IsEnabled = true;
		[SerializeField] bool m_IsTrigger;

		public bool enabled { get => m_IsEnabled; set => m_IsEnabled = value; }
		public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		public abstract Bounds bounds { get; }
	}

	public class BoxCollider : Collider {
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get => m_Center; set => m_Center = value; }
		public Vector3 size { get => m_Size; set => m_Size = value; }

		/// <summary>The world-space box around the (scaled, rotated) collider.</summary>
		public override Bounds bounds {
			get {
				Transform t = transform;
				Vector3 s = t.lossyScale;
				Quaternion r = t.rotation;
				Vector3 ax = r * new Vector3(m_Size.x * s.x * 0.5f, 0f, 0f), ay = r * new Vector3(0f, m_Size.y * s.y * 0.5f, 0f),
					az = r * new Vector3(0f, 0f, m_Size.z * s.z * 0.5f);
				Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
					Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return new Bounds(t.TransformPoint(m_Center), e * 2f);
			}
		}
	}

	public struct ContactPoint {
		internal ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
		public Vector3 point { get; }
		/// <summary>Points from the other collider toward the one receiving the message.</summary>
		public Vector3 normal { get; }
	}

	public class Collision {
		internal Collision(Collider other, ContactPoint[] contacts) { collider = other; this.contacts = contacts; }
		public Collider collider { get; }
		public GameObject gameObject => collider.gameObject;
		public ContactPoint[] contacts { get; }
	}

	public struct RaycastHit {
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
	}

	public class Rigidbody : Component {
		[SerializeField] float m_Mass = 1f;
		[SerializeField] bool m_IsKinematic;
		[SerializeField] RigidbodyConstraints m_Constraints;
		[NonSerialized] Vector3 m_Velocity, m_AngularVelocity;
		[NonSerialized] bool m_Sleeping;

		public float mass { get => m_Mass; set => m_Mass = Math.Max(value, 1e-7f); }
		public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
		public RigidbodyConstraints constraints { get => m_Constraints; set => m_Constraints = value; }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
		public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; m_Sleeping = false; } }
		public Vector3 angularVelocity { get => m_AngularVelocity; set { m_AngularVelocity = value; m_Sleeping = false; } }

		/// <summary>
		/// Unlike Unity, where MovePosition and MoveRotation move the body during the next physics
		/// step, this stub sets the transform at once.
		/// </summary>
		public void MovePosition(Vector3 position) => this.position = position;
		public void MoveRotation(Quaternion rotation) => this.rotation = rotation;
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			if (m_IsKinematic) return;
			m_Velocity += Change(force, mode);
			m_Sleeping = false;
		}
		/// <summary>A torque in the body's own axes (unit inertia); the spin is capped at 7 rad/s as Unity's default.</summary>
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
			if (m_IsKinematic) return;
			m_AngularVelocity += Change(rotation * torque, mode);
			if (m_AngularVelocity.magnitude > 7f) m_AngularVelocity = m_AngularVelocity.normalized * 7f;
			m_Sleeping = false;
		}
		public void Sleep() => m_Sleeping = true;
		public void WakeUp() => m_Sleeping = false;

		Vector3 Change(Vector3 f, ForceMode mode) => mode switch {
			ForceMode.Force => f * (Time.fixedDeltaTime / m_Mass),
			ForceMode.Acceleration => f * Time.fixedDeltaTime,
			ForceMode.Impulse => f / m_Mass,
			_ => f,
		};

		internal bool Dynamic => !m_IsKinematic && !m_Sleeping;
		internal bool Frozen(int axis) => ((int)m_Constraints & (2 << axis)) != 0;

		/// <summary>
		/// Unlike Unity, a body here never falls asleep by itself, and no drag or angular drag
		/// slows it; only Sleep stops integration.
		/// </summary>
		internal void Integrate(float dt) {
			if (!Dynamic) return;
			m_Velocity += Physics.gravity * dt;
			for (int i = 0; i < 3; i++) {
				if (Frozen(i)) m_Velocity[i] = 0f;
				if (((int)m_Constraints & (16 << i)) != 0) m_AngularVelocity[i] = 0f;
			}
			Transform t = transform;
			if (m_Velocity.sqrMagnitude > 0f) t.position += m_Velocity * dt;
			float w = m_AngularVelocity.magnitude;
			if (w > 0f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_AngularVelocity / w) * t.rotation;
		}

		/// <summary>Moves the body out of a solid collider and drops the velocity into it.</summary>
		internal void Push(Vector3 delta, Vector3 normal) {
			position += delta;
			float into = Vector3.Dot(m_Velocity, normal);
			if (into < 0f) m_Velocity -= normal * into;
		}
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2);
		const float ContactOffset = 0.01f;
		/// <summary>
		/// Unity lets Physics.gravity be set; in this stub it is a fixed value.
		/// </summary>
		public static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		// Colliders compare by reference (Object overrides == but not Equals/GetHashCode).
		static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		internal static void Clear() => s_Touching.Clear();

		/// <summary>One fixed step: integrate the bodies, push them out of solid colliders, send enter messages.</summary>
		internal static void Step(float dt) {
			// the bodies and the enabled colliders of active objects (integrating moves them, and changes nothing else)
			var bodies = new List<Rigidbody>();
			var all = new List<Collider>();
			foreach (Object o in Engine.FindAll(typeof(Component))) {
				if (o is Rigidbody body) bodies.Add(body);
				else if (o is Collider c && c.enabled) all.Add(c);
			}
			foreach (Rigidbody rb in bodies) rb.Integrate(dt);

			var owners = new Rigidbody[all.Count];
			for (int i = 0; i < all.Count; i++) owners[i] = all[i].attachedRigidbody;

			// Resolve: each dynamic body's solid collider is pushed out of the other solid colliders.
			for (int i = 0; i < all.Count; i++) {
				Rigidbody rb = owners[i];
				if (rb == null || !rb.Dynamic || all[i].isTrigger) continue;
				for (int j = 0; j < all.Count; j++) {
					if (i == j || all[j].isTrigger || ReferenceEquals(owners[j], rb)) continue;
					if (!Penetration(all[i].bounds, all[j].bounds, 0f, rb, out Vector3 normal, out float depth, out _)) continue;
					bool both = owners[j] != null && owners[j].Dynamic;
					rb.Push(normal * (both ? depth * 0.5f : depth), normal);
					if (both) owners[j].Push(-normal * depth * 0.5f, -normal);
				}
			}

			// Detect: pairs (one with a rigidbody) that touch now and did not before.
			var touching = new HashSet<(Collider, Collider)>();
			var entered = new List<(Collider a, Collider b, Vector3 normal, Vector3 point)>();
			var bounds = new Bounds[all.Count];
			for (int i = 0; i < all.Count; i++) bounds[i] = all[i].bounds;
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++) {
					if (owners[i] == null && owners[j] == null) continue;
					if (owners[i] != null && ReferenceEquals(owners[i], owners[j])) continue;
					if (!Penetration(bounds[i], bounds[j], ContactOffset, null, out Vector3 normal, out _, out Vector3 point)) continue;
					var pair = (all[i], all[j]);
					touching.Add(pair);
					if (!s_Touching.Contains(pair) && !s_Touching.Contains((all[j], all[i]))) entered.Add((all[i], all[j], normal, point));
				}
			s_Touching = touching;

			// Only enter messages are sent here; Unity also sends OnTriggerStay, OnTriggerExit,
			// OnCollisionStay and OnCollisionExit, which this stub never sends.
			foreach (var e in entered) {
				if (e.a == null || e.b == null) continue;
				bool trigger = e.a.isTrigger || e.b.isTrigger;
				Enter(e.a, e.b, trigger, e.normal, e.point);
				if (e.a == null || e.b == null) continue;
				Enter(e.b, e.a, trigger, -e.normal, e.point);
			}
		}

		static void Enter(Collider self, Collider other, bool trigger, Vector3 normal, Vector3 point) {
			string message = trigger ? "OnTriggerEnter" : "OnCollisionEnter";
			object arg = trigger ? other : new Collision(other, new[] { new ContactPoint(point, normal) });
			GameObject go = self.gameObject;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = self != null ? self.attachedRigidbody : null;
			if (rb != null && rb.gameObject != go) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Whether box a overlaps box b (grown by tolerance); the normal points from b toward a along the
		/// axis of least penetration (axes frozen on the body are skipped), depth how far a must move.</summary>
		static bool Penetration(Bounds a, Bounds b, float tolerance, Rigidbody body, out Vector3 normal, out float depth, out Vector3 point) {
			normal = Vector3.zero; depth = float.MaxValue; point = Vector3.zero;
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			int axis = -1;
			for (int k = 0; k < 3; k++) {
				float d = Math.Min(amax[k], bmax[k]) - Math.Max(amin[k], bmin[k]);
				if (d <= -tolerance || (tolerance == 0f && d <= 0f)) return false;
				point[k] = (Math.Min(amax[k], bmax[k]) + Math.Max(amin[k], bmin[k])) * 0.5f;
				if (body != null && body.Frozen(k)) continue;
				if (d < depth) { depth = d; axis = k; }
			}
			if (axis < 0) return false;
			normal[axis] = a.center[axis] >= b.center[axis] ? 1f : -1f;
			return true;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
			hitInfo = default;
			Vector3 o = ray.origin, d = ray.direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in Engine.FindAll(typeof(Collider))) {
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				// The ray is tested against the world-space axis-aligned box from bounds, so a
				// rotated BoxCollider is hit on its enclosing box; Unity tests the rotated box
				// itself.
				Bounds b = c.bounds;
				Vector3 min = b.min, max = b.max;
				float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity;
				int axis = -1;
				for (int k = 0; k < 3 && tIn <= tOut; k++) {
					if (Math.Abs(d[k]) < 1e-9f) {
						if (o[k] < min[k] || o[k] > max[k]) tIn = float.PositiveInfinity;
						continue;
					}
					float t1 = (min[k] - o[k]) / d[k], t2 = (max[k] - o[k]) / d[k];
					if (t1 > t2) (t1, t2) = (t2, t1);
					if (t1 > tIn) { tIn = t1; axis = k; }
					tOut = Math.Min(tOut, t2);
				}
				// A ray that starts inside a collider does not hit it, as in Unity.
				if (axis < 0 || tIn > tOut || tIn <= 0f || tIn > best) continue;
				Vector3 n = Vector3.zero;
				n[axis] = d[axis] > 0f ? -1f : 1f;
				best = tIn;
				found = true;
				hitInfo = new RaycastHit { point = o + d * tIn, normal = n, distance = tIn, collider = c };
			}
			return found;
		}
	}

	public struct LayerMask {
		/// <summary>The layer of that name; -1 when none has it.</summary>
		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Engine.LayerNames, layerName);
	}
}
