// Stand-in for Unity's colliders (UnityEngine.Collider, SphereCollider, BoxCollider, CapsuleCollider,
// MeshCollider, PhysicMaterial): no physics engine runs, so nothing moves and no collision or trigger
// message is sent. Each collider keeps its shape and answers the queries of Physics (beside this file)
// and its own Raycast with simple geometry: spheres and boxes exactly (boxes turn with their object),
// capsules as a row of spheres, mesh colliders as their mesh's box.
using System.Collections.Generic;

namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
	}

	public class Collider : Component
	{
		private static readonly List<Collider> s_All = new List<Collider>();

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }

		public Collider()
		{
			lock (s_All)
			{
				s_All.Add(this);
			}
		}

		// The colliders that take part in queries: alive, enabled and on an active object in the scene.
		internal static List<Collider> Active()
		{
			lock (s_All)
			{
				s_All.RemoveAll(c => c == null);
				return s_All.FindAll(c => c.enabled && c.gameObject.activeInHierarchy && Engine.InScene(c.gameObject));
			}
		}

		// World-space box around the collider.
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			if (!Cast(ray.origin, ray.direction.normalized, 0f, out distance) || distance > maxDistance)
				return false;
			hitInfo = MakeHit(ray.origin, ray.direction.normalized, distance);
			return true;
		}

		internal RaycastHit MakeHit(Vector3 origin, Vector3 direction, float distance)
		{
			Vector3 point = origin + direction * distance;
			Vector3 normal = (point - ClosestCenter(point)).normalized;
			return new RaycastHit { point = point, normal = normal, distance = distance, collider = this };
		}

		// Distance along a normalized direction at which a sphere of the given radius (0 for a ray)
		// first touches the collider.
		internal virtual bool Cast(Vector3 origin, Vector3 direction, float radius, out float distance)
		{
			distance = 0f;
			return false;
		}

		internal virtual bool OverlapsSphere(Vector3 center, float radius)
		{
			return false;
		}

		// The point of the collider's core nearest to p (the centre for a sphere), for hit normals.
		internal virtual Vector3 ClosestCenter(Vector3 p)
		{
			return transform.position;
		}

		internal float MaxScale
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		internal static bool CastSphere(Vector3 origin, Vector3 direction, Vector3 center, float radius, out float distance)
		{
			distance = 0f;
			Vector3 m = origin - center;
			float b = Vector3.Dot(m, direction);
			float c = Vector3.Dot(m, m) - radius * radius;
			if (c <= 0f)
				return true;
			if (b > 0f)
				return false;
			float disc = b * b - c;
			if (disc < 0f)
				return false;
			distance = -b - Mathf.Sqrt(disc);
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		private Vector3 WorldCenter
		{
			get { return transform.position + transform.rotation * Vector3.Scale(center, transform.lossyScale); }
		}

		public override Bounds bounds
		{
			get { return new Bounds(WorldCenter, Vector3.one * (2f * radius * MaxScale)); }
		}

		internal override bool Cast(Vector3 origin, Vector3 direction, float radius, out float distance)
		{
			return CastSphere(origin, direction, WorldCenter, this.radius * MaxScale + radius, out distance);
		}

		internal override bool OverlapsSphere(Vector3 point, float radius)
		{
			float r = this.radius * MaxScale + radius;
			return (point - WorldCenter).sqrMagnitude <= r * r;
		}

		internal override Vector3 ClosestCenter(Vector3 p)
		{
			return WorldCenter;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		// Local box (before the object's scale) that queries test; a mesh collider gives its mesh's.
		internal virtual Bounds LocalBox
		{
			get { return new Bounds(center, size); }
		}

		private Vector3 ToLocal(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector3 s = transform.lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}

		private Vector3 ToWorld(Vector3 p)
		{
			return transform.position + transform.rotation * Vector3.Scale(p, transform.lossyScale);
		}

		private static float Div(float a, float b)
		{
			return Mathf.Abs(b) < 1e-6f ? 0f : a / b;
		}

		public override Bounds bounds
		{
			get
			{
				Bounds local = LocalBox;
				Bounds world = new Bounds(ToWorld(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
					world.Encapsulate(ToWorld(corner));
				}
				return world;
			}
		}

		// A sphere cast grows the box by the radius (its corners become square, not round).
		internal override bool Cast(Vector3 origin, Vector3 direction, float radius, out float distance)
		{
			distance = 0f;
			Bounds local = LocalBox;
			Vector3 s = transform.lossyScale;
			Vector3 grow = new Vector3(Div(radius, Mathf.Abs(s.x)), Div(radius, Mathf.Abs(s.y)), Div(radius, Mathf.Abs(s.z)));
			Vector3 min = local.min - grow;
			Vector3 max = local.max + grow;
			Vector3 o = ToLocal(origin);
			Vector3 d = ToLocal(origin + direction) - o;
			float tMin = 0f;
			float tMax = float.MaxValue;
			for (int axis = 0; axis < 3; axis++)
			{
				if (Mathf.Abs(d[axis]) < 1e-9f)
				{
					if (o[axis] < min[axis] || o[axis] > max[axis])
						return false;
					continue;
				}
				float t1 = (min[axis] - o[axis]) / d[axis];
				float t2 = (max[axis] - o[axis]) / d[axis];
				if (t1 > t2)
				{
					float t = t1;
					t1 = t2;
					t2 = t;
				}
				tMin = Mathf.Max(tMin, t1);
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax)
					return false;
			}
			distance = tMin;
			return true;
		}

		internal override bool OverlapsSphere(Vector3 point, float radius)
		{
			Bounds local = LocalBox;
			Vector3 closest = ToWorld(local.ClosestPoint(ToLocal(point)));
			return (closest - point).sqrMagnitude <= radius * radius;
		}

		internal override Vector3 ClosestCenter(Vector3 p)
		{
			return ToWorld(LocalBox.center);
		}
	}

	// Tested as the box around its mesh.
	public class MeshCollider : BoxCollider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }

		internal override Bounds LocalBox
		{
			get { return sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero); }
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		// The axis the capsule runs along: 0 x, 1 y, 2 z.
		public int direction { get; set; } = 1;

		private void Segment(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale;
			Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			float axisScale = Mathf.Abs(direction == 0 ? s.x : direction == 2 ? s.z : s.y);
			r = radius * Mathf.Max(Mathf.Abs(direction == 0 ? s.y : s.x), Mathf.Abs(direction == 2 ? s.y : s.z));
			float half = Mathf.Max(0f, height * axisScale * 0.5f - r);
			Vector3 c = transform.position + transform.rotation * Vector3.Scale(center, s);
			Vector3 up = transform.rotation * axis;
			a = c - up * half;
			b = c + up * half;
		}

		public override Bounds bounds
		{
			get
			{
				Vector3 a, b;
				float r;
				Segment(out a, out b, out r);
				Bounds result = new Bounds(a, Vector3.one * 2f * r);
				result.Encapsulate(new Bounds(b, Vector3.one * 2f * r));
				return result;
			}
		}

		internal override bool Cast(Vector3 origin, Vector3 direction, float radius, out float distance)
		{
			Vector3 a, b;
			float r;
			Segment(out a, out b, out r);
			bool hit = false;
			distance = float.MaxValue;
			int steps = Mathf.Max(1, Mathf.CeilToInt((b - a).magnitude / Mathf.Max(r, 0.01f)));
			for (int i = 0; i <= steps; i++)
			{
				float d;
				if (CastSphere(origin, direction, Vector3.Lerp(a, b, (float)i / steps), r + radius, out d) && d < distance)
				{
					distance = d;
					hit = true;
				}
			}
			return hit;
		}

		internal override bool OverlapsSphere(Vector3 point, float radius)
		{
			return (point - ClosestCenter(point)).magnitude <= ScaledRadius + radius;
		}

		private float ScaledRadius
		{
			get
			{
				Vector3 a, b;
				float r;
				Segment(out a, out b, out r);
				return r;
			}
		}

		internal override Vector3 ClosestCenter(Vector3 p)
		{
			Vector3 a, b;
			float r;
			Segment(out a, out b, out r);
			Vector3 ab = b - a;
			float t = ab.sqrMagnitude < 1e-9f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude);
			return a + ab * t;
		}
	}
}
