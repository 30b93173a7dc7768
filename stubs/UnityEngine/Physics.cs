// Plain stand-in for the Unity engine's physics (colliders, rigidbody, ray and overlap queries, trigger
// messages), written for this game's callers; it is not the engine. Shapes are axis-aligned: a box is the
// axis-aligned box around its rotated extents, a sphere a sphere, a CharacterController an upright box
// (radius x height x radius). Bodies do not move by themselves and nothing collides.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Collider : Component
	{
		// In the engine a Collider is a Component with its own enabled flag, not a Behaviour.
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		internal bool Live => this != null && enabled && gameObject.activeInHierarchy;

		// World shape: box (center, half extents) or, when radius >= 0, a sphere.
		internal virtual void Shape(out Vector3 c, out Vector3 half, out float radius)
		{ c = transform.position; half = Vector3.zero; radius = 0f; }

		internal Vector3 WorldPoint(Vector3 local)
		{
			Vector3 s = transform.lossyScale;
			return transform.position + transform.rotation * new Vector3(local.x * s.x, local.y * s.y, local.z * s.z);
		}

		internal Vector3 WorldHalf(Vector3 localHalf)
		{
			Vector3 s = transform.lossyScale; Quaternion q = transform.rotation;
			Vector3 ax = q * new Vector3(localHalf.x * s.x, 0, 0), ay = q * new Vector3(0, localHalf.y * s.y, 0),
					az = q * new Vector3(0, 0, localHalf.z * s.z);
			return new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
							   Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
							   Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void Shape(out Vector3 c, out Vector3 half, out float radius)
		{ c = WorldPoint(center); half = WorldHalf(size * 0.5f); radius = -1f; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override void Shape(out Vector3 c, out Vector3 half, out float r)
		{
			Vector3 s = transform.lossyScale;
			c = WorldPoint(center); half = Vector3.zero;
			r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float height = 2f;
		public float radius = 0.5f;
		[field: System.NonSerialized] public Vector3 velocity { get; private set; }

		internal override void Shape(out Vector3 c, out Vector3 half, out float r)
		{ c = WorldPoint(center); half = WorldHalf(new Vector3(radius, Mathf.Max(height * 0.5f, radius), radius)); r = -1f; }

		// Moves the transform by motion (no collisions).
		public void Move(Vector3 motion)
		{
			transform.position += motion;
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
		}
	}

	public class Rigidbody : Component
	{
		[field: System.NonSerialized] public Vector3 velocity { get; set; }

		// Force mode Force over one fixed step on a body of mass 1: velocity += force * fixedDeltaTime, pointing from the
		// centre (lowered by upwardsModifier) to the body, falling off linearly to 0 at explosionRadius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
		{
			Vector3 to = transform.position - explosionPosition;
			float dist = to.magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			Vector3 dir = transform.position - (explosionPosition - new Vector3(0f, upwardsModifier, 0f));
			dir = dir.magnitude > 1e-6f ? dir.normalized : Vector3.up;
			velocity += dir * (explosionForce * falloff * Time.fixedDeltaTime);
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		private Vector3 dir;
		public Vector3 direction { get => dir; set => dir = value.normalized; }
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider == null ? null : collider.transform;
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2); // all but "Ignore Raycast"
		public const int AllLayers = ~0;

		private static IEnumerable<Collider> Live(int mask)
		{
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c.Live && (mask & (1 << c.gameObject.layer)) != 0) yield return c;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
			=> Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

		// Nearest hit along the ray; colliders containing the origin are skipped; triggers are hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			if (direction.magnitude < 1e-8f) return false;
			Vector3 d = direction.normalized;
			bool found = false;
			foreach (Collider col in Live(layerMask))
			{
				if (!Intersect(col, origin, d, out float t, out Vector3 n) || t > maxDistance) continue;
				if (found && t >= hitInfo.distance) continue;
				found = true;
				hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = col };
			}
			return found;
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider c in Live(layerMask)) if (SphereTouches(c, position, radius)) return true;
			return false;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			var list = new List<Collider>();
			foreach (Collider c in Live(layerMask)) if (SphereTouches(c, position, radius)) list.Add(c);
			return list.ToArray();
		}

		private static bool Intersect(Collider col, Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			col.Shape(out Vector3 c, out Vector3 h, out float r);
			t = 0f; normal = Vector3.zero;
			if (r >= 0f)
			{
				Vector3 oc = o - c;
				float cc = Vector3.Dot(oc, oc) - r * r;
				if (cc <= 0f) return false; // origin inside
				float b = Vector3.Dot(oc, d), disc = b * b - cc;
				if (disc < 0f || b > 0f) return false;
				t = -b - Mathf.Sqrt(disc);
				normal = (o + d * t - c).normalized;
				return true;
			}
			float[] oo = { o.x - c.x, o.y - c.y, o.z - c.z }, dd = { d.x, d.y, d.z }, hh = { h.x, h.y, h.z };
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				float oi = oo[i], di = dd[i], hi = hh[i];
				if (Mathf.Abs(di) < 1e-9f) { if (oi < -hi || oi > hi) return false; continue; }
				float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin < 0f) return false; // origin inside, or box behind
			t = tmin;
			float sign = dd[axis] > 0f ? -1f : 1f;
			normal = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
			return true;
		}

		private static bool SphereTouches(Collider col, Vector3 p, float radius)
		{
			col.Shape(out Vector3 c, out Vector3 h, out float r);
			return r >= 0f ? (p - c).magnitude <= radius + r : DistanceToBox(p, c, h) <= radius;
		}

		private static float DistanceToBox(Vector3 p, Vector3 c, Vector3 h)
		{
			Vector3 q = p - c;
			Vector3 e = new Vector3(Mathf.Max(Mathf.Abs(q.x) - h.x, 0f), Mathf.Max(Mathf.Abs(q.y) - h.y, 0f), Mathf.Max(Mathf.Abs(q.z) - h.z, 0f));
			return e.magnitude;
		}

		private static bool Overlap(Collider a, Collider b)
		{
			a.Shape(out Vector3 ca, out Vector3 ha, out float ra);
			b.Shape(out Vector3 cb, out Vector3 hb, out float rb);
			if (ra >= 0f && rb >= 0f) return (ca - cb).magnitude <= ra + rb;
			if (ra >= 0f) return DistanceToBox(ca, cb, hb) <= ra;
			if (rb >= 0f) return DistanceToBox(cb, ca, ha) <= rb;
			return Mathf.Abs(ca.x - cb.x) <= ha.x + hb.x && Mathf.Abs(ca.y - cb.y) <= ha.y + hb.y && Mathf.Abs(ca.z - cb.z) <= ha.z + hb.z;
		}

		// ---- trigger messages ----

		private readonly struct Pair
		{
			public readonly Collider a, b;
			public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
		}

		private sealed class PairComparer : IEqualityComparer<Pair>
		{
			public bool Equals(Pair x, Pair y) => (ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b)) || (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a));
			public int GetHashCode(Pair p) => RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b);
		}

		private static List<Pair> touching = new List<Pair>();

		internal static void Reset() => touching = new List<Pair>();

		// Called after each FixedUpdate pass. Enter once when a pair starts overlapping, Stay every step while it
		// overlaps (the first step included), Exit when the two move apart. Disabling, deactivating or destroying
		// a collider while overlapping sends no Exit (as the engine documents); the pair is forgotten, so turning
		// it back on inside starts with a new Enter. Both objects get the message with the other's collider, also
		// their disabled MonoBehaviours.
		internal static void Step()
		{
			var live = new List<Collider>(Live(AllLayers));
			var now = new List<Pair>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					if ((a.isTrigger || b.isTrigger) && !ReferenceEquals(a.gameObject, b.gameObject) && Overlap(a, b))
						now.Add(new Pair(a, b));
				}
			var cmp = new PairComparer();
			var nowSet = new HashSet<Pair>(now, cmp);
			var before = new HashSet<Pair>(touching, cmp);
			foreach (Pair p in touching)
				if (!nowSet.Contains(p) && p.a.Live && p.b.Live) Send(p, "OnTriggerExit");
			touching = now;
			foreach (Pair p in now)
				if (!before.Contains(p)) Send(p, "OnTriggerEnter");
			foreach (Pair p in now) Send(p, "OnTriggerStay");
		}

		private static void Send(Pair p, string message)
		{
			if (p.a.Live && p.b.Live) p.a.gameObject.SendMessage(message, p.b);
			if (p.a.Live && p.b.Live) p.b.gameObject.SendMessage(message, p.a);
		}
	}
}
