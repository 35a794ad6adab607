using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// Hex grid on a unit sphere: the dual of an icosahedron split m_Depth times, so 10 * 4^depth + 2
/// cells, twelve of them pentagons. Cell centres and corners lie on the unit sphere; world positions
/// are these times m_PlanetRadius. Corners are ordered like HexGridFlat's: corner k turns from the
/// first corner towards Cross(normal, first), clockwise seen from outside.
/// </summary>
public class HexGridSphere : MonoBehaviour
{
	public const float MS3 = 1.7320508f;		//sqrt(3)

	/// <summary>
	/// Stored by number in the cell codes (4 bits) and the level files.
	/// </summary>
	public enum GridType
	{
		Grass,
		Mountain,
		Snow,
		Sand,
		Dirt,
		Water,
		StonesOnGrass,
		DarkGrass,
		Mountain2,
	}

	public class BasePointInfo
	{
		public int m_MyKey;
		public Vector3 m_CenterPoint;
		public Vector3 m_NormalPoint;
	}

	public class PointInfo : BasePointInfo
	{
		public Vector3 m_RealCenterPoint;		//centre after height changes
		public List<Vector3> m_PointsAround;	//corners, 6 or 5
		public List<int> m_PointsKeys;			//key of each corner, shared by the cells around it

		public int m_PointsCount
		{
			get { return m_PointsAround.Count; }
		}
	}

	public int m_Depth = 3;
	public float m_PlanetRadius = 100f;
	[HideInInspector]
	public int m_TotalCells;
	[HideInInspector]
	public float m_Sphere_R;		//centre to corner
	[HideInInspector]
	public float m_Sphere_r;		//centre to edge

	public UnityAction m_HexesReadyCallback;
	[HideInInspector]
	public Transform m_Transform;

	protected Dictionary<int, PointInfo> m_Hexes = new Dictionary<int, PointInfo>();
	protected int m_Hexes5Count;
	protected bool m_Initialized;
	protected bool m_HexesGenerated;
	List<int> m_SortedKeys;

	/// <summary>
	/// Whether the editor offers the type: any of the terrain types.
	/// </summary>
	public static bool isGridAllowed(GridType gridType)
	{
		return gridType >= GridType.Grass && gridType <= GridType.Mountain2;
	}

	protected virtual void Awake()
	{
		m_Transform = transform;
	}

	protected virtual void Start()
	{
		CreateSphereHexes();
		CreateHexes();
		SendReadyRequest();
	}

	/// <summary>
	/// Key of a position rounded to 1/1000. Positions computed apart must agree to that precision.
	/// </summary>
	public static int GetKeyForVector(Vector3 pos)
	{
		int x = Mathf.RoundToInt(pos.x * 1000f);
		int y = Mathf.RoundToInt(pos.y * 1000f);
		int z = Mathf.RoundToInt(pos.z * 1000f);
		unchecked
		{
			int h = x * 73856093;
			h = (h ^ (h >> 15)) + y * 19349663;
			h = (h ^ (h >> 13)) + z * 83492791;
			return h ^ (h >> 16);
		}
	}

	protected virtual PointInfo CreatePointInfo()
	{
		return new PointInfo();
	}

	public void CreateSphereHexes()
	{
		float t = (1f + Mathf.Sqrt(5f)) / 2f;
		List<Vector3> verts = new List<Vector3>
		{
			new Vector3(-1, t, 0), new Vector3(1, t, 0), new Vector3(-1, -t, 0), new Vector3(1, -t, 0),
			new Vector3(0, -1, t), new Vector3(0, 1, t), new Vector3(0, -1, -t), new Vector3(0, 1, -t),
			new Vector3(t, 0, -1), new Vector3(t, 0, 1), new Vector3(-t, 0, -1), new Vector3(-t, 0, 1)
		};
		for (int i = 0; i < verts.Count; i++)
			verts[i] = verts[i].normalized;

		List<int> faces = new List<int>
		{
			0, 11, 5,  0, 5, 1,  0, 1, 7,  0, 7, 10,  0, 10, 11,
			1, 5, 9,  5, 11, 4,  11, 10, 2,  10, 7, 6,  7, 1, 8,
			3, 9, 4,  3, 4, 2,  3, 2, 6,  3, 6, 8,  3, 8, 9,
			4, 9, 5,  2, 4, 11,  6, 2, 10,  8, 6, 7,  9, 8, 1
		};

		for (int d = 0; d < m_Depth; d++)
		{
			Dictionary<long, int> middles = new Dictionary<long, int>();
			List<int> newFaces = new List<int>(faces.Count * 4);
			for (int f = 0; f < faces.Count; f += 3)
			{
				int a = faces[f], b = faces[f + 1], c = faces[f + 2];
				int ab = GetMiddle(verts, middles, a, b);
				int bc = GetMiddle(verts, middles, b, c);
				int ca = GetMiddle(verts, middles, c, a);
				newFaces.AddRange(new int[] { a, ab, ca, b, bc, ab, c, ca, bc, ab, bc, ca });
			}
			faces = newFaces;
		}

		// Each face's centre is the corner shared by the cells at its three vertices.
		List<Vector3>[] corners = new List<Vector3>[verts.Count];
		for (int f = 0; f < faces.Count; f += 3)
		{
			Vector3 center = ((verts[faces[f]] + verts[faces[f + 1]] + verts[faces[f + 2]]) / 3f).normalized;
			for (int k = 0; k < 3; k++)
			{
				if (corners[faces[f + k]] == null)
					corners[faces[f + k]] = new List<Vector3>(6);
				corners[faces[f + k]].Add(center);
			}
		}

		float totalR = 0f;
		int countR = 0;
		for (int i = 0; i < verts.Count; i++)
		{
			Vector3 center = verts[i];
			PointInfo info = CreatePointInfo();
			info.m_CenterPoint = info.m_RealCenterPoint = info.m_NormalPoint = center;
			info.m_MyKey = GetKeyForVector(center);
			while (m_Hexes.ContainsKey(info.m_MyKey))
				info.m_MyKey++;
			info.m_PointsAround = SortAround(center, corners[i]);
			m_Hexes.Add(info.m_MyKey, info);

			for (int k = 0; k < info.m_PointsAround.Count; k++)
			{
				totalR += (info.m_PointsAround[k] - center).magnitude;
				countR++;
			}
		}
		m_Sphere_R = totalR / countR;
		m_Sphere_r = m_Sphere_R * MS3 / 2;
		HexesWereGenerated();
	}

	static int GetMiddle(List<Vector3> verts, Dictionary<long, int> middles, int a, int b)
	{
		long key = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
		int index;
		if (middles.TryGetValue(key, out index))
			return index;
		verts.Add(((verts[a] + verts[b]) / 2f).normalized);
		index = verts.Count - 1;
		middles.Add(key, index);
		return index;
	}

	static List<Vector3> SortAround(Vector3 normal, List<Vector3> points)
	{
		Vector3 forward = points[0] - normal;
		forward = (forward - normal * Vector3.Dot(forward, normal)).normalized;
		Vector3 right = Vector3.Cross(normal, forward);
		List<Vector3> sorted = new List<Vector3>(points);
		sorted.Sort((p1, p2) => GetAngle(p1 - normal, forward, right).CompareTo(GetAngle(p2 - normal, forward, right)));
		return sorted;
	}

	static float GetAngle(Vector3 dir, Vector3 forward, Vector3 right)
	{
		float ang = Mathf.Atan2(Vector3.Dot(dir, right), Vector3.Dot(dir, forward));
		return ang < -0.0001f ? ang + Mathf.PI * 2f : ang;
	}

	/// <summary>
	/// Gives each cell the keys of its corners. A corner computed by several cells gets one key and
	/// one position: positions closer than a hundredth of a cell are the same corner.
	/// </summary>
	protected virtual void HexesWereGenerated()
	{
		float eps = m_Sphere_R * 0.01f;
		float cell = eps * 4f;
		Dictionary<long, List<KeyValuePair<Vector3, int>>> buckets = new Dictionary<long, List<KeyValuePair<Vector3, int>>>();
		HashSet<int> usedKeys = new HashSet<int>();
		m_Hexes5Count = 0;

		foreach (KeyValuePair<int, PointInfo> cur in m_Hexes)
		{
			PointInfo info = cur.Value;
			info.m_PointsKeys = new List<int>(info.m_PointsCount);
			if (info.m_PointsCount == 5)
				m_Hexes5Count++;
			for (int k = 0; k < info.m_PointsCount; k++)
			{
				Vector3 corner = info.m_PointsAround[k];
				info.m_PointsKeys.Add(GetCornerKey(ref corner, eps, cell, buckets, usedKeys));
				info.m_PointsAround[k] = corner;
			}
		}

		m_TotalCells = m_Hexes.Count;
		m_SortedKeys = null;
		m_HexesGenerated = true;
		if (m_HexesReadyCallback != null)
			m_HexesReadyCallback();
	}

	static int GetCornerKey(ref Vector3 pos, float eps, float cell, Dictionary<long, List<KeyValuePair<Vector3, int>>> buckets, HashSet<int> usedKeys)
	{
		long bx = (long)Mathf.Floor(pos.x / cell), by = (long)Mathf.Floor(pos.y / cell), bz = (long)Mathf.Floor(pos.z / cell);
		for (long x = bx - 1; x <= bx + 1; x++)
			for (long y = by - 1; y <= by + 1; y++)
				for (long z = bz - 1; z <= bz + 1; z++)
				{
					List<KeyValuePair<Vector3, int>> list;
					if (!buckets.TryGetValue(GetBucket(x, y, z), out list))
						continue;
					for (int i = 0; i < list.Count; i++)
						if ((list[i].Key - pos).sqrMagnitude < eps * eps)
						{
							pos = list[i].Key;
							return list[i].Value;
						}
				}

		int key = GetKeyForVector(pos);
		while (usedKeys.Contains(key))
			key++;
		usedKeys.Add(key);

		long bucket = GetBucket(bx, by, bz);
		if (!buckets.ContainsKey(bucket))
			buckets.Add(bucket, new List<KeyValuePair<Vector3, int>>());
		buckets[bucket].Add(new KeyValuePair<Vector3, int>(pos, key));
		return key;
	}

	static long GetBucket(long x, long y, long z)
	{
		return ((x & 0xFFFFF) << 40) | ((y & 0xFFFFF) << 20) | (z & 0xFFFFF);
	}

	/// <summary>
	/// Second stage after the cells exist: the mesh and the tables built on it.
	/// </summary>
	protected virtual void CreateHexes()
	{
	}

	protected virtual void SendReadyRequest()
	{
		m_Initialized = true;
	}

	public bool IsInitialized()
	{
		return m_Initialized;
	}

	public bool AreHexesGenerated()
	{
		return m_HexesGenerated;
	}

	public PointInfo GetHexForKey(int key)
	{
		PointInfo info;
		m_Hexes.TryGetValue(key, out info);
		return info;
	}

	public Dictionary<int, PointInfo> GetAllHexes()
	{
		return m_Hexes;
	}

	/// <summary>
	/// Keys in ascending order: the order of the cells in the planet's cell array.
	/// </summary>
	public List<int> GetSortedKeys()
	{
		if (m_SortedKeys == null || m_SortedKeys.Count != m_Hexes.Count)
		{
			m_SortedKeys = new List<int>(m_Hexes.Keys);
			m_SortedKeys.Sort();
		}
		return m_SortedKeys;
	}

	public virtual Vector3 GetVectorUp(Vector3 pos)
	{
		return pos.normalized;
	}

	/// <summary>
	/// The cell nearest a local position (in world units, as the grid's objects hold them). With
	/// useRealCenter the raised centres are compared, else the centres on the surface.
	/// </summary>
	public BasePointInfo GetClosestPoint(Vector3 position, bool useRealCenter = true)
	{
		Vector3 pos = position / m_PlanetRadius;
		PointInfo best = null;
		float bestDist = float.MaxValue;
		foreach (KeyValuePair<int, PointInfo> cur in m_Hexes)
		{
			float dist = ((useRealCenter ? cur.Value.m_RealCenterPoint : cur.Value.m_CenterPoint) - pos).sqrMagnitude;
			if (dist < bestDist)
			{
				bestDist = dist;
				best = cur.Value;
			}
		}
		return best;
	}

	public virtual void SaveToFile()
	{
	}
}
