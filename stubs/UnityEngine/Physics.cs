// Stand-in for the engine API (UnityEngine): layers, colliders, bodies, joints, ray casts and trigger/collision messages (no simulation).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Gives colliders world shapes, answers ray and sphere queries against them, and on each Step
	/// finds overlapping pairs and sends enter, stay and exit trigger or collision messages; this
	/// code moves no body and never reads gravity, drag or joint settings, and forces only change
	/// the stored velocities.
	/// </summary>
	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

		public static int NameToLayer(string layerName)
		{
			if (layerName == "Default")
				return 0;
			int layer;
			if (!layers.TryGetValue(layerName, out layer))
			{
				// A name not seen before gets the next number from 8 up, unlike Unity, which
				// returns -1 for an undefined layer.
				layer = 8 + layers.Count;
				layers[layerName] = layer;
			}
			return layer;
		}

		internal static void Reset() { layers.Clear(); }
	}

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public enum ConfigurableJointMotion { Locked = 0, Limited = 1, Free = 2 }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
		public Component other { get { return rigidbody != null ? (Component)rigidbody : collider; } }
	}

	// World shape of a collider: an oriented box (unit axes a0..a2, half extents e) or a sphere (radius r).
	internal struct Shape
	{
		public bool sphere;
		public Vector3 c, a0, a1, a2, e, lo, hi;
		public float r;

		public Vector3 Axis(int i) { return i == 0 ? a0 : i == 1 ? a1 : a2; }
		public float Ext(int i) { return i == 0 ? e.x : i == 1 ? e.y : e.z; }
		public float Project(Vector3 l) { return sphere ? r : e.x * Mathf.Abs(Vector3.Dot(a0, l)) + e.y * Mathf.Abs(Vector3.Dot(a1, l)) + e.z * Mathf.Abs(Vector3.Dot(a2, l)); }

		public static Shape Box(Transform t, Vector3 center, Vector3 size)
		{
			Matrix4x4 m = t.localToWorldMatrix;
			Shape s = new Shape { c = m.MultiplyPoint3x4(center) };
			Side(m, Vector3.right, Mathf.Abs(size.x) * 0.5f, out s.a0, out s.e.x);
			Side(m, Vector3.up, Mathf.Abs(size.y) * 0.5f, out s.a1, out s.e.y);
			Side(m, Vector3.forward, Mathf.Abs(size.z) * 0.5f, out s.a2, out s.e.z);
			Vector3 ext = Abs(s.a0) * s.e.x + Abs(s.a1) * s.e.y + Abs(s.a2) * s.e.z;
			s.lo = s.c - ext;
			s.hi = s.c + ext;
			return s;
		}

		static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

		static void Side(Matrix4x4 m, Vector3 unit, float half, out Vector3 axis, out float ext)
		{
			Vector3 col = m.MultiplyVector(unit);
			float len = col.magnitude;
			axis = len > 1e-9f ? col / len : unit;
			ext = len * half;
		}

		public static Shape Sphere(Transform t, Vector3 center, float radius)
		{
			Matrix4x4 m = t.localToWorldMatrix;
			float scale = Mathf.Max(m.MultiplyVector(Vector3.right).magnitude, Mathf.Max(m.MultiplyVector(Vector3.up).magnitude, m.MultiplyVector(Vector3.forward).magnitude));
			Shape s = new Shape { sphere = true, c = m.MultiplyPoint3x4(center), r = Mathf.Abs(radius) * scale, a0 = Vector3.right, a1 = Vector3.up, a2 = Vector3.forward };
			s.lo = s.c - Vector3.one * s.r;
			s.hi = s.c + Vector3.one * s.r;
			return s;
		}

		public Vector3 Closest(Vector3 p)
		{
			Vector3 d = p - c;
			if (sphere)
				return d.magnitude <= r ? p : c + d.normalized * r;
			return c + a0 * Mathf.Clamp(Vector3.Dot(d, a0), -e.x, e.x) + a1 * Mathf.Clamp(Vector3.Dot(d, a1), -e.y, e.y) + a2 * Mathf.Clamp(Vector3.Dot(d, a2), -e.z, e.z);
		}

		// Distance along the ray to the entry point, or -1 (a ray starting inside does not hit).
		public float Raycast(Vector3 o, Vector3 d, out Vector3 n)
		{
			n = Vector3.zero;
			if (sphere)
			{
				Vector3 m = o - c;
				float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r, disc = b * b - cc;
				if (cc <= 0 || b > 0 || disc < 0)
					return -1;
				float t = -b - Mathf.Sqrt(disc);
				n = (o + d * t - c).normalized;
				return t;
			}
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				Vector3 ax = Axis(i);
				float ol = Vector3.Dot(o - c, ax), dl = Vector3.Dot(d, ax), ext = Ext(i);
				if (Mathf.Abs(dl) < 1e-9f)
				{
					if (Mathf.Abs(ol) > ext)
						return -1;
					continue;
				}
				float t1 = (-ext - ol) / dl, t2 = (ext - ol) / dl;
				if (t1 > t2)
					(t1, t2) = (t2, t1);
				if (t1 > tMin)
				{
					tMin = t1;
					n = dl > 0 ? -ax : ax;
				}
				tMax = Mathf.Min(tMax, t2);
			}
			return tMin > tMax || tMin < 0 ? -1 : tMin;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
						return body;
				}
				return null;
			}
		}

		public Bounds bounds
		{
			get
			{
				Shape s;
				if (!GetShape(out s))
					return new Bounds(transform.position, Vector3.zero);
				return new Bounds((s.lo + s.hi) * 0.5f, s.hi - s.lo);
			}
		}

		internal virtual bool GetShape(out Shape s) { s = default(Shape); return false; }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			Shape s;
			if (!enabled || !GetShape(out s))
				return false;
			Vector3 n, d = ray.direction.normalized;
			float t = s.Raycast(ray.origin, d, out n);
			if (t < 0 || t > maxDistance)
				return false;
			hitInfo = new RaycastHit { point = ray.origin + d * t, normal = n, distance = t, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override bool GetShape(out Shape s) { s = Shape.Box(transform, center, size); return true; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override bool GetShape(out Shape s) { s = Shape.Sphere(transform, center, radius); return true; }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }

		internal override bool GetShape(out Shape s)
		{
			if (sharedMesh == null)
			{
				s = default(Shape);
				return false;
			}
			// Uses the mesh's bounding box as a box, not the mesh's triangles as Unity does.
			Bounds b = sharedMesh.bounds;
			s = Shape.Box(transform, b.center, b.size);
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool isKinematic, useGravity = true;
		public Vector3 velocity, angularVelocity;

		/// <summary>
		/// The transform position, not the body's real centre of mass as in Unity.
		/// </summary>
		public Vector3 worldCenterOfMass { get { return transform.position; } }

		/// <summary>
		/// Does nothing here, unlike Unity, which wakes a sleeping body.
		/// </summary>
		public void WakeUp() { }

		Vector3 Change(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return f * Time.fixedDeltaTime / mass;
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			// Velocity changes at once, whereas Unity applies forces during the next physics step.
			if (!isKinematic)
				velocity += Change(force, mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			// Uses the same mass scaling as linear force instead of Unity's inertia tensor.
			if (!isKinematic)
				angularVelocity += Change(torque, mode);
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0, ForceMode mode = ForceMode.Force)
		{
			Vector3 d = worldCenterOfMass - explosionPosition;
			float dist = d.magnitude;
			if (explosionRadius > 0 && dist > explosionRadius)
				return;
			float falloff = explosionRadius > 0 ? 1 - dist / explosionRadius : 1;
			Vector3 dir = (d + Vector3.up * upwardsModifier).normalized;
			if (dir == Vector3.zero)
				dir = Vector3.up;
			AddForce(dir * explosionForce * falloff, mode);
		}
	}

	public struct JointLimits
	{
		public float min, max;
	}

	public struct JointMotor
	{
		public float targetVelocity, force;
		public bool freeSpin;
	}

	/// <summary>
	/// Only holds settings; nothing here constrains bodies, unlike Unity's joints.
	/// </summary>
	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 axis = Vector3.right;
	}

	public class FixedJoint : Joint
	{
	}

	public class HingeJoint : Joint
	{
		public bool useLimits, useMotor;
		public JointLimits limits;
		public JointMotor motor;
	}

	public class ConfigurableJoint : Joint
	{
		public bool configuredInWorldSpace;
		public ConfigurableJointMotion xMotion = ConfigurableJointMotion.Free, yMotion = ConfigurableJointMotion.Free, zMotion = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion angularXMotion = ConfigurableJointMotion.Free, angularYMotion = ConfigurableJointMotion.Free, angularZMotion = ConfigurableJointMotion.Free;
	}

	public static class Physics
	{
		const float Eps = 1e-4f;

		sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
		{
			public bool Equals((Collider, Collider) p, (Collider, Collider) q)
			{
				return ReferenceEquals(p.Item1, q.Item1) && ReferenceEquals(p.Item2, q.Item2) || ReferenceEquals(p.Item1, q.Item2) && ReferenceEquals(p.Item2, q.Item1);
			}

			public int GetHashCode((Collider, Collider) p) { return RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2); }
		}

		sealed class Contact
		{
			public Collider a, b;
			public Rigidbody bodyA, bodyB;
			public bool trigger;
			public Collision forA, forB;
		}

		struct Entry
		{
			public Collider col;
			public Rigidbody body;
			public Shape shape;
		}

		static readonly PairComparer comparer = new PairComparer();
		static HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>(comparer);
		static HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
		static Dictionary<(Collider, Collider), Contact> contacts = new Dictionary<(Collider, Collider), Contact>(comparer);

		internal static void Reset()
		{
			ignoredPairs.Clear();
			ignoredLayers.Clear();
			contacts.Clear();
			LayerMask.Reset();
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore)
				ignoredPairs.Add((collider1, collider2));
			else
				ignoredPairs.Remove((collider1, collider2));
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
			if (ignore)
				ignoredLayers.Add(key);
			else
				ignoredLayers.Remove(key);
		}

		static List<Entry> LiveColliders(int layerMask)
		{
			var list = new List<Entry>();
			foreach (Collider c in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
			{
				Shape s;
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.GetShape(out s))
					list.Add(new Entry { col = c, shape = s });
			}
			return list;
		}

		/// <summary>
		/// The default mask of -1 includes layer 2, which Unity's default Raycast mask leaves out.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			Vector3 d = ray.direction.normalized;
			foreach (Entry e in LiveColliders(layerMask))
			{
				Vector3 n;
				float t = e.shape.Raycast(ray.origin, d, out n);
				if (t >= 0 && t <= maxDistance && (!found || t < hitInfo.distance))
				{
					hitInfo = new RaycastHit { point = ray.origin + d * t, normal = n, distance = t, collider = e.col };
					found = true;
				}
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			Shape probe = new Shape { sphere = true, c = position, r = radius, a0 = Vector3.right, a1 = Vector3.up, a2 = Vector3.forward };
			var hits = new List<Collider>();
			foreach (Entry e in LiveColliders(layerMask))
				if (Overlap(in probe, in e.shape))
					hits.Add(e.col);
			return hits.ToArray();
		}

		static bool Overlap(in Shape a, in Shape b)
		{
			if (a.sphere && b.sphere)
				return (a.c - b.c).magnitude < a.r + b.r - Eps;
			if (a.sphere || b.sphere)
			{
				Shape s = a.sphere ? a : b, box = a.sphere ? b : a;
				return (s.c - box.Closest(s.c)).magnitude < s.r - Eps;
			}
			Vector3 t = b.c - a.c;
			for (int i = 0; i < 3; i++)
			{
				if (Separated(in a, in b, a.Axis(i), t) || Separated(in a, in b, b.Axis(i), t))
					return false;
				for (int j = 0; j < 3; j++)
					if (Separated(in a, in b, Vector3.Cross(a.Axis(i), b.Axis(j)), t))
						return false;
			}
			return true;
		}

		static bool Separated(in Shape a, in Shape b, Vector3 l, Vector3 t)
		{
			float len = l.magnitude;
			if (len < 1e-5f)
				return false;
			l /= len;
			return Mathf.Abs(Vector3.Dot(t, l)) >= a.Project(l) + b.Project(l) - Eps;
		}

		// Normal pointing from b towards a along the least penetration, and a point between them.
		static void Touch(in Shape a, in Shape b, out Vector3 normal, out Vector3 point)
		{
			point = (a.Closest(b.c) + b.Closest(a.c)) * 0.5f;
			Vector3 ab = a.c - b.c;
			if (a.sphere && b.sphere)
			{
				normal = ab.magnitude > 1e-6f ? ab.normalized : Vector3.up;
				return;
			}
			Vector3 gap = a.sphere ? a.c - b.Closest(a.c) : b.sphere ? a.Closest(b.c) - b.c : Vector3.zero;
			if (gap.magnitude > 1e-6f)
			{
				normal = gap.normalized;
				return;
			}
			normal = Vector3.up;
			float best = float.PositiveInfinity;
			for (int k = 0; k < 6; k++)
			{
				if ((k < 3 ? a.sphere : b.sphere))
					continue;
				Vector3 l = k < 3 ? a.Axis(k) : b.Axis(k - 3);
				float dot = Vector3.Dot(ab, l), pen = a.Project(l) + b.Project(l) - Mathf.Abs(dot);
				if (pen < best)
				{
					best = pen;
					normal = dot < 0 ? -l : l;
				}
			}
		}

		internal static void Step()
		{
			var list = LiveColliders(-1);
			for (int i = 0; i < list.Count; i++)
			{
				Entry e = list[i];
				e.body = e.col.attachedRigidbody;
				list[i] = e;
			}
			var order = new int[list.Count];
			for (int i = 0; i < order.Length; i++)
				order[i] = i;
			Array.Sort(order, (p, q) => list[p].shape.lo.x.CompareTo(list[q].shape.lo.x));
			var pairs = new List<(int, int)>();
			for (int oi = 0; oi < order.Length; oi++)
			{
				Entry a = list[order[oi]];
				for (int oj = oi + 1; oj < order.Length; oj++)
				{
					Entry b = list[order[oj]];
					if (b.shape.lo.x >= a.shape.hi.x)
						break;
					if (b.shape.lo.y >= a.shape.hi.y || a.shape.lo.y >= b.shape.hi.y || b.shape.lo.z >= a.shape.hi.z || a.shape.lo.z >= b.shape.hi.z)
						continue;
					if (a.body == null && b.body == null || a.body != null && ReferenceEquals(a.body, b.body))
						continue;
					int la = a.col.gameObject.layer, lb = b.col.gameObject.layer;
					if (ignoredLayers.Contains((Math.Min(la, lb), Math.Max(la, lb))) || ignoredPairs.Contains((a.col, b.col)))
						continue;
					if (!a.col.isTrigger && !b.col.isTrigger && (a.body == null || a.body.isKinematic) && (b.body == null || b.body.isKinematic))
						continue;
					if (Overlap(in a.shape, in b.shape))
						pairs.Add((Math.Min(order[oi], order[oj]), Math.Max(order[oi], order[oj])));
				}
			}
			pairs.Sort();

			var now = new Dictionary<(Collider, Collider), Contact>(comparer);
			var events = new List<(string, Contact)>();
			foreach (var (i, j) in pairs)
			{
				Entry a = list[i], b = list[j];
				var c = new Contact { a = a.col, b = b.col, bodyA = a.body, bodyB = b.body, trigger = a.col.isTrigger || b.col.isTrigger };
				if (!c.trigger)
				{
					Vector3 normal, point;
					Touch(in a.shape, in b.shape, out normal, out point);
					Vector3 va = a.body != null ? a.body.velocity : Vector3.zero, vb = b.body != null ? b.body.velocity : Vector3.zero;
					// Each collision carries a single contact point, where Unity can report
					// several.
					c.forA = new Collision { collider = b.col, rigidbody = b.body, relativeVelocity = va - vb, contacts = new[] { new ContactPoint { point = point, normal = normal } } };
					c.forB = new Collision { collider = a.col, rigidbody = a.body, relativeVelocity = vb - va, contacts = new[] { new ContactPoint { point = point, normal = -normal } } };
				}
				Contact old;
				if (contacts.TryGetValue((a.col, b.col), out old) && old.trigger != c.trigger)
				{
					events.Add(("Exit", old));
					old = null;
				}
				now[(a.col, b.col)] = c;
				if (old == null)
					events.Add(("Enter", c));
				if (old != null || c.trigger)
					events.Add(("Stay", c));
			}
			var exits = new List<(string, Contact)>();
			foreach (var kv in contacts)
				if (!now.ContainsKey(kv.Key))
					exits.Add(("Exit", kv.Value));
			contacts = now;
			exits.AddRange(events);
			foreach (var (phase, c) in exits)
			{
				string msg = (c.trigger ? "OnTrigger" : "OnCollision") + phase;
				Send(c.a, c.bodyA, msg, c.trigger ? (object)c.b : c.forA);
				Send(c.b, c.bodyB, msg, c.trigger ? (object)c.a : c.forB);
			}
		}

		static void Send(Collider self, Rigidbody body, string msg, object arg)
		{
			GameObject go = self.gameObject;
			if (go != null)
				go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
			if (body != null && !ReferenceEquals(body.gameObject, go))
				body.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
