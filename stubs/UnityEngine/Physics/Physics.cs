// Stand-in for Unity's physics queries and bodies (UnityEngine.Physics, Ray, RaycastHit, LayerMask,
// Rigidbody, RigidbodyConstraints, Collision): no simulation step runs, so bodies keep the values set on
// them and nothing moves or collides. The queries are real geometry over the active colliders placed in
// the scene (see Colliders.cs), filtered by layer mask; with no colliders they find nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin { get; set; }

		public Vector3 direction
		{
			get { return m_Direction; }
			set { m_Direction = value.normalized; }
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}

	public struct LayerMask
	{
		// Unity's built-in layers; the project's own layer names are not known here, so they match no
		// layer.
		private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};

		public int value { get; set; }

		public static implicit operator int(LayerMask mask)
		{
			return mask.value;
		}

		public static implicit operator LayerMask(int intVal)
		{
			return new LayerMask { value = intVal };
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer;
				if (name != null && s_Layers.TryGetValue(name, out layer))
					mask |= 1 << layer;
			}
			return mask;
		}
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }

		// No simulation step runs, so a force changes nothing.
		public void AddForce(Vector3 force)
		{
		}
	}

	// Handed to OnCollision* messages, which no simulation here ever sends.
	public class Collision
	{
		public Collider collider { get; internal set; }

		public GameObject gameObject
		{
			get { return collider != null ? collider.gameObject : null; }
		}
	}

	public static class Physics
	{
		// Every layer but Ignore Raycast.
		private const int DefaultRaycastLayers = ~(1 << 2);

		private static bool InMask(Collider collider, int layerMask)
		{
			return ((1 << collider.gameObject.layer) & layerMask) != 0;
		}

		private static List<RaycastHit> CastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
				return hits;
			foreach (Collider collider in Collider.Active())
			{
				float distance;
				if (InMask(collider, layerMask) && collider.Cast(origin, dir, radius, out distance) && distance <= maxDistance)
					hits.Add(collider.MakeHit(origin, dir, distance));
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		private static bool CastFirst(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = CastAll(origin, radius, direction, maxDistance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return CastFirst(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return CastFirst(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hitInfo;
			return CastFirst(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return CastAll(origin, 0f, direction, maxDistance, layerMask).ToArray();
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return CastFirst(origin, radius, direction, out hitInfo, maxDistance, layerMask);
		}

		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
		{
			int count = 0;
			foreach (Collider collider in Collider.Active())
			{
				if (count >= results.Length)
					break;
				if (InMask(collider, layerMask) && collider.OverlapsSphere(position, radius))
					results[count++] = collider;
			}
			return count;
		}

		// Tested as a row of spheres from point0 to point1.
		public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask)
		{
			int steps = Mathf.Max(1, Mathf.CeilToInt((point1 - point0).magnitude / Mathf.Max(radius, 0.01f)));
			int count = 0;
			foreach (Collider collider in Collider.Active())
			{
				if (count >= results.Length)
					break;
				if (!InMask(collider, layerMask))
					continue;
				for (int i = 0; i <= steps; i++)
				{
					if (collider.OverlapsSphere(Vector3.Lerp(point0, point1, (float)i / steps), radius))
					{
						results[count++] = collider;
						break;
					}
				}
			}
			return count;
		}

		// Tested as the sphere around the box.
		public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask)
		{
			return OverlapSphereNonAlloc(center, halfExtents.magnitude, results, layerMask);
		}
	}
}
