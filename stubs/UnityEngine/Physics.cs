// Stand-in for Unity's physics: sphere and axis-aligned box colliders, rigidbodies, raycasts and contact messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force,
		Acceleration,
		Impulse,
		VelocityChange
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;

		internal Vector3 worldCenter => transform.TransformPoint(center);
		internal Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

		internal virtual Vector3 ClosestPoint(Vector3 p)
		{
			return p;
		}

		internal virtual float Enter(Vector3 origin, Vector3 direction)
		{
			return -1f;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal float worldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 d = p - worldCenter;
			return d.magnitude <= worldRadius ? p : worldCenter + d.normalized * worldRadius;
		}

		internal override float Enter(Vector3 origin, Vector3 direction)
		{
			Vector3 m = origin - worldCenter;
			float r = worldRadius, b = Vector3.Dot(m, direction), c = m.sqrMagnitude - r * r;
			float disc = b * b - c;
			if (c <= 0f || b > 0f || disc < 0f)
				return -1f;
			return -b - (float)Math.Sqrt(disc);
		}
	}

	/// <summary>
	/// Boxes here stay axis-aligned in world space whatever the transform's rotation, unlike Unity,
	/// whose box colliders turn with their transform.
	/// </summary>
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal Vector3 min => worldCenter - extents;
		internal Vector3 max => worldCenter + extents;

		internal Vector3 extents
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
			}
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 lo = min, hi = max;
			return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
		}

		internal override float Enter(Vector3 origin, Vector3 direction)
		{
			Vector3 lo = min, hi = max;
			float near = 0f, far = float.PositiveInfinity;
			bool inside = true;
			for (int i = 0; i < 3; i++)
			{
				float o = origin[i], d = direction[i];
				if (o < lo[i] || o > hi[i])
					inside = false;
				if (Math.Abs(d) < 1e-8f)
				{
					if (o < lo[i] || o > hi[i])
						return -1f;
					continue;
				}
				float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			return inside || near > far ? -1f : near;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			velocity += Change(force, mode);
		}

		/// <summary>
		/// Torque is divided by mass in this stub for Force and Impulse. Unity divides it by the
		/// inertia tensor instead.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			angularVelocity += Change(torque, mode);
		}

		Vector3 Change(Vector3 v, ForceMode mode)
		{
			float dt = Time.fixedDeltaTime;
			return mode == ForceMode.Force ? v * dt / mass : mode == ForceMode.Acceleration ? v * dt : mode == ForceMode.Impulse ? v / mass : v;
		}
	}

	public class CharacterController : Component
	{
		internal Vector3 lastPosition;
		internal bool tracked;

		public Vector3 velocity { get; internal set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		internal static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
		static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			foreach (var pair in new[] { (layer1, layer2), (layer2, layer1) })
				if (ignore)
					ignoredLayers.Add(pair);
				else
					ignoredLayers.Remove(pair);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = Cast(origin, direction, maxDistance, DefaultRaycastLayers).OrderBy(h => h.distance).FirstOrDefault();
			return hitInfo.collider != null;
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			return Cast(start, end - start, (end - start).magnitude, layerMask).Any();
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			return Cast(ray.origin, ray.direction, maxDistance, DefaultRaycastLayers).ToArray();
		}

		static IEnumerable<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			direction = direction.normalized;
			foreach (Collider c in Engine.Live<Collider>().ToList())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				float t = c.Enter(origin, direction);
				if (t >= 0f && t <= maxDistance)
					yield return new RaycastHit { collider = c, distance = t };
			}
		}

		static bool Dynamic(Rigidbody body)
		{
			return body != null && !body.isKinematic;
		}

		static bool Overlaps(Collider a, Collider b)
		{
			if (a is BoxCollider x && b is BoxCollider y)
			{
				Vector3 amin = x.min, amax = x.max, bmin = y.min, bmax = y.max;
				for (int i = 0; i < 3; i++)
					if (amax[i] <= bmin[i] || bmax[i] <= amin[i])
						return false;
				return true;
			}
			if (a is SphereCollider s)
				return (b.ClosestPoint(s.worldCenter) - s.worldCenter).magnitude < s.worldRadius;
			return b is SphereCollider && Overlaps(b, a);
		}

		/// <summary>
		/// A contact here only mirrors the body's velocity about the normal, with no friction and
		/// no separation of the overlapping bodies. Unity's solver also pushes the bodies apart.
		/// </summary>
		static void Bounce(Rigidbody body, Collider self, Collider other)
		{
			if (!Dynamic(body))
				return;
			Vector3 p = self.worldCenter, n = p - other.ClosestPoint(p);
			if (n.sqrMagnitude < 1e-8f && other is BoxCollider box)
			{
				Vector3 lo = box.min - p, hi = box.max - p;
				float best = float.PositiveInfinity;
				for (int i = 0; i < 3; i++)
					foreach (float d in new[] { lo[i], hi[i] })
						if (Math.Abs(d) < best)
						{
							best = Math.Abs(d);
							n = new Vector3(i == 0 ? d : 0f, i == 1 ? d : 0f, i == 2 ? d : 0f);
						}
			}
			if (n.sqrMagnitude < 1e-8f)
				n = p - other.worldCenter;
			n = n.normalized;
			float dot = Vector3.Dot(body.velocity, n);
			if (dot < 0f)
				body.velocity -= 2f * dot * n;
		}

		static void Message(Collider to, string message, object arg)
		{
			foreach (MonoBehaviour b in to.GetComponents<MonoBehaviour>())
				Engine.Send(b, message, arg);
		}

		internal static void Simulate(float dt)
		{
			foreach (Rigidbody rb in Engine.Live<Rigidbody>().ToList())
				if (!rb.isKinematic)
				{
					if (rb.useGravity)
						rb.velocity += gravity * dt;
					rb.transform.position += rb.velocity * dt;
					if (rb.angularVelocity.sqrMagnitude > 0f)
						rb.transform.rotation = Quaternion.Euler(rb.angularVelocity * (Mathf.Rad2Deg * dt)) * rb.transform.rotation;
				}
			List<Collider> cols = Engine.Live<Collider>().Where(c => c.enabled).ToList();
			Rigidbody[] bodies = cols.Select(c => c.attachedRigidbody).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					Rigidbody ra = bodies[i], rb = bodies[j];
					bool trigger = a.isTrigger || b.isTrigger;
					if (ra == rb || ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer)) || !trigger && !Dynamic(ra) && !Dynamic(rb) || !a.enabled || !b.enabled || !Overlaps(a, b))
						continue;
					now.Add((a, b));
					if (contacts.Contains((a, b)))
						continue;
					if (trigger)
					{
						Message(a, "OnTriggerEnter", b);
						Message(b, "OnTriggerEnter", a);
					}
					else
					{
						Bounce(ra, a, b);
						Bounce(rb, b, a);
						Message(a, "OnCollisionEnter", new Collision { collider = b });
						Message(b, "OnCollisionEnter", new Collision { collider = a });
					}
				}
			// Only trigger pairs get an exit message in this stub. Unity also sends
			// OnCollisionExit, and it sends Stay messages on every step, which this stub never
			// sends.
			foreach (var (a, b) in contacts)
				if (!now.Contains((a, b)) && (a.isTrigger || b.isTrigger) && a && b && a.enabled && b.enabled)
				{
					Message(a, "OnTriggerExit", b);
					Message(b, "OnTriggerExit", a);
				}
			contacts = now;
		}
	}
}
