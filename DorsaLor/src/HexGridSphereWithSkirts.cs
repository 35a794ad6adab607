using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Hex grid whose cells can be raised. One mesh holds the cell tops (from vertex 0 on), then a
/// filler triangle at each corner shared by three cells, then a strip ("skirt") along each shared
/// edge, so raised cells stay joined to their neighbours. m_HexNeighbours is keyed by corner key and
/// lists the cells around that corner; m_ConnectedHex[k] of a cell is its neighbour across the edge
/// from corner k to corner k+1, filled while the strips are built.
/// </summary>
public class HexGridSphereWithSkirts : HexGridSphere
{
	public enum HexConnectionType
	{
		None,
		Open,
	}

	public class PointInfoSkirt : PointInfo
	{
		public int m_StartVertIndex;
		public GridType m_GridType;
		public int m_HexHeight;
		public PointInfoSkirt[] m_ConnectedHex;
		public HexConnectionType[] m_ConnectionTypes;
	}

	public class NeighbourInfo
	{
		public PointInfoSkirt m_Point;
		public int m_PointIndex;		//index of the shared corner in m_Point
	}

	/// <summary>
	/// The cells around one corner. m_StartVertIndex* are the first vertices of the corner's filler
	/// triangle and of the strips on the edges before and after it; 0 means none.
	/// </summary>
	public class HexNeighbours : BasePointInfo
	{
		public List<NeighbourInfo> m_List = new List<NeighbourInfo>(3);
		public int m_StartVertIndex;
		public int m_StartVertIndexLeft;
		public int m_StartVertIndexRight;
		public List<int> m_ConnectedPoints = new List<int>(3);
	}

	/// <summary>
	/// The two cells along one edge; m_PointIndex of each is the edge's first corner in that cell.
	/// </summary>
	public class EdgeNeighbours : BasePointInfo
	{
		public List<NeighbourInfo> m_List = new List<NeighbourInfo>(2);
	}

	public class PathInfo
	{
		public List<int> m_Path = new List<int>();
	}

	public class RoadInfo
	{
		public int m_Key;
	}

	protected const float c_PushPower = 0.5f;		//rise of one height step, in cell radii
	const int c_AtlasSize = 4;						//the terrain texture holds 4 x 4 grid types

	public List<PathInfo> m_AllPaths = new List<PathInfo>();
	public Dictionary<int, RoadInfo> m_Roads = new Dictionary<int, RoadInfo>();
	public List<int> m_AllZone = new List<int>();
	public List<int> m_AvailableCells = new List<int>();
	public List<int> m_CellsWithTrees = new List<int>();
	public int m_MainHouse;
	public int m_MainMine;

	/// <summary>
	/// Called with a cell key and whether the cell is now blocked (raised or lowered).
	/// </summary>
	public UnityAction<int, bool> m_CellBlockStateWasChanged;

	protected Dictionary<int, HexNeighbours> m_HexNeighbours = new Dictionary<int, HexNeighbours>();
	protected Mesh m_MyMesh;
	protected Vector2[] m_CachedUVs;
	protected Vector2[] m_CachedUVs2;
	protected Vector2[] m_CachedUVs3;
	protected Vector2[] m_CachedUVs4;
	protected Vector3[] m_CachedVertices;
	protected Vector3[] m_CachedNormals;
	protected int[] m_CachedIndices;

	protected override PointInfo CreatePointInfo()
	{
		return new PointInfoSkirt();
	}

	protected override void HexesWereGenerated()
	{
		m_HexNeighbours.Clear();
		foreach (KeyValuePair<int, PointInfo> cur in m_Hexes)
		{
			PointInfoSkirt info = cur.Value as PointInfoSkirt;
			int count = info.m_PointsAround.Count;
			info.m_ConnectedHex = new PointInfoSkirt[count];
			info.m_ConnectionTypes = new HexConnectionType[count];
		}
		base.HexesWereGenerated();

		foreach (KeyValuePair<int, PointInfo> cur in m_Hexes)
		{
			PointInfoSkirt info = cur.Value as PointInfoSkirt;
			for (int k = 0; k < info.m_PointsCount; k++)
			{
				HexNeighbours nei;
				if (!m_HexNeighbours.TryGetValue(info.m_PointsKeys[k], out nei))
				{
					nei = new HexNeighbours();
					nei.m_MyKey = info.m_PointsKeys[k];
					nei.m_CenterPoint = info.m_PointsAround[k];
					nei.m_NormalPoint = GetVectorUp(nei.m_CenterPoint);
					m_HexNeighbours.Add(nei.m_MyKey, nei);
				}
				NeighbourInfo ni = new NeighbourInfo();
				ni.m_Point = info;
				ni.m_PointIndex = k;
				nei.m_List.Add(ni);
			}
		}
		foreach (KeyValuePair<int, HexNeighbours> cur in m_HexNeighbours)
			SortAroundCorner(cur.Value);
		ChooseFirstCells();
	}

	/// <summary>
	/// CreateMeshes builds the strips of the two edges at List[0] of each corner, so the edge
	/// opposite List[0] (the corner's skipped edge) must get its strip from its other end: no edge
	/// may be skipped at both ends. Each corner takes a free edge, or frees one along a chain of
	/// corners (an augmenting path); then its list is turned (the order stays) to start with the
	/// cell opposite that edge.
	/// </summary>
	void ChooseFirstCells()
	{
		Dictionary<long, HexNeighbours> skippedBy = new Dictionary<long, HexNeighbours>();
		Dictionary<HexNeighbours, long> skipOf = new Dictionary<HexNeighbours, long>();
		foreach (KeyValuePair<int, HexNeighbours> cur in m_HexNeighbours)
		{
			HexNeighbours start = cur.Value;
			if (start.m_List.Count != 3)
				continue;

			Dictionary<long, HexNeighbours> edgeFrom = new Dictionary<long, HexNeighbours>();
			Queue<HexNeighbours> queue = new Queue<HexNeighbours>();
			HashSet<HexNeighbours> visited = new HashSet<HexNeighbours>();
			queue.Enqueue(start);
			visited.Add(start);
			bool found = false;
			while (queue.Count > 0 && !found)
			{
				HexNeighbours corner = queue.Dequeue();
				for (int r = 0; r < 3 && !found; r++)
				{
					long edge = GetOppositeEdge(corner, r);
					if (edgeFrom.ContainsKey(edge))
						continue;
					edgeFrom.Add(edge, corner);
					HexNeighbours owner;
					if (skippedBy.TryGetValue(edge, out owner))
					{
						if (visited.Add(owner))
							queue.Enqueue(owner);
						continue;
					}
					found = true;
					long curEdge = edge;
					HexNeighbours curCorner = corner;
					while (true)
					{
						long oldEdge;
						bool hadEdge = skipOf.TryGetValue(curCorner, out oldEdge);
						skippedBy[curEdge] = curCorner;
						skipOf[curCorner] = curEdge;
						if (curCorner == start || !hadEdge)
							break;
						curEdge = oldEdge;
						curCorner = edgeFrom[oldEdge];
					}
				}
			}
		}

		foreach (KeyValuePair<HexNeighbours, long> pair in skipOf)
		{
			List<NeighbourInfo> list = pair.Key.m_List;
			int first = 0;
			while (first < 3 && GetOppositeEdge(pair.Key, first) != pair.Value)
				first++;
			for (int i = 0; i < first; i++)
			{
				list.Add(list[0]);
				list.RemoveAt(0);
			}
		}
	}

	static long GetOppositeEdge(HexNeighbours corner, int index)
	{
		List<NeighbourInfo> list = corner.m_List;
		return GetEdgeKey(list[(index + 1) % 3].m_Point.m_MyKey, list[(index + 2) % 3].m_Point.m_MyKey);
	}

	static long GetEdgeKey(int key1, int key2)
	{
		return key1 < key2 ? ((long)key1 << 32) | (uint)key2 : ((long)key2 << 32) | (uint)key1;
	}

	protected override void CreateHexes()
	{
		SortSmallTriangles();
		CreateMeshes();
	}

	public HexNeighbours GetHexTiangle(int key)
	{
		HexNeighbours nei;
		m_HexNeighbours.TryGetValue(key, out nei);
		return nei;
	}

	/// <summary>
	/// Orders the cells around each corner so that List[0] borders List[1] on its edge before the
	/// corner and List[2] on its edge after it (CreateMeshes relies on it).
	/// </summary>
	protected virtual void SortSmallTriangles()
	{
		foreach (KeyValuePair<int, HexNeighbours> cur in m_HexNeighbours)
			SortAroundCorner(cur.Value);
	}

	/// <summary>
	/// Seen from above, the cells' centres turn the same way as their corners do.
	/// </summary>
	void SortAroundCorner(HexNeighbours info)
	{
		List<NeighbourInfo> list = info.m_List;
		if (list.Count < 2)
			return;
		Vector3 center = info.m_CenterPoint;
		Vector3 vec = Vector3.Cross(list[0].m_Point.m_CenterPoint - center, list[1].m_Point.m_CenterPoint - center);
		if (Vector3.Dot(vec, GetVectorUp(center)) < 0)
		{
			int first = list.Count == 2 ? 0 : 1;
			NeighbourInfo temp = list[first];
			list[first] = list[first + 1];
			list[first + 1] = temp;
		}
	}

	/// <summary>
	/// Builds the mesh arrays (cell tops, corner triangles, edge strips), links the neighbours and
	/// hands the indices and normals to ApplyMeshData.
	/// </summary>
	protected virtual void CreateMeshes()
	{
		int vertexCount = m_Hexes.Count * 6 + (m_Hexes.Count * 6 * 9 / 3);
		int indCount = m_Hexes.Count * 12 + (m_Hexes.Count * 6 * 12 / 3);

		Vector3[] vertices = new Vector3[vertexCount];
		int[] indices = new int[indCount];
		Vector3[] normals = new Vector3[vertexCount];
		Vector2[] uvs = new Vector2[vertexCount];
		Vector2[] uvs2 = new Vector2[vertexCount];
		Vector2[] uvs3 = new Vector2[vertexCount];
		Vector2[] uvs4 = new Vector2[vertexCount];
		int vertIndex = 0;
		int indIndex = 0;

		foreach (KeyValuePair<int, PointInfo> cur in m_Hexes)
		{
			PointInfoSkirt info = cur.Value as PointInfoSkirt;
			List<Vector3> list = info.m_PointsAround;
			info.m_StartVertIndex = vertIndex;
			for (int i = 0; i < list.Count; i++)
				AddVertex(vertices, vertIndex + i, list[i]);

			AddPolygon(indices, ref indIndex, vertIndex + 1, vertIndex + 3, vertIndex);
			AddPolygon(indices, ref indIndex, vertIndex + 2, vertIndex + 3, vertIndex + 1);
			AddPolygon(indices, ref indIndex, vertIndex + 3, vertIndex + 4, vertIndex);
			if (list.Count == 6)
				AddPolygon(indices, ref indIndex, vertIndex + 4, vertIndex + 5, vertIndex);

			ApplyTextureToHex(info, info.m_GridType, uvs, vertices, true);
			ApplyTextureToHex(info, GetAdditionalType(info.m_GridType), uvs2, vertices, true);
			ApplyTextureToHex(info, GridType.Sand, uvs3, vertices, false);
			ApplySolidTexture(uvs4, info, 0);
			vertIndex += list.Count;
		}

		foreach (KeyValuePair<int, HexNeighbours> cur in m_HexNeighbours)
		{
			HexNeighbours info = cur.Value;
			if (info.m_List.Count != 3)
				continue;
			info.m_StartVertIndex = vertIndex;
			for (int i = 0; i < 3; i++)
			{
				NeighbourInfo ni = info.m_List[i];
				AddVertex(vertices, vertIndex + i, ni.m_Point.m_PointsAround[ni.m_PointIndex]);
				AddOneIndex(indices, ref indIndex, vertIndex + i);
			}
			UpdateSkirtTriangle(vertIndex, uvs, uvs2, uvs3, vertices, info, ApplyConnectionTriangle(uvs4, vertIndex, info.m_List[0].m_Point, info.m_List[1].m_Point, info.m_List[2].m_Point));
			vertIndex += 3;
		}

		foreach (KeyValuePair<int, HexNeighbours> cur in m_HexNeighbours)
		{
			HexNeighbours info = cur.Value;
			if (info.m_List.Count < 2)
				continue;

			NeighbourInfo nei1 = info.m_List[0];
			int prevInd1 = (nei1.m_PointIndex + nei1.m_Point.m_PointsCount - 1) % nei1.m_Point.m_PointsCount;
			info.m_ConnectedPoints.Add(nei1.m_Point.m_PointsKeys[prevInd1]);
			if (!m_HexNeighbours[nei1.m_Point.m_PointsKeys[prevInd1]].m_ConnectedPoints.Contains(cur.Key))
			{
				info.m_StartVertIndexLeft = vertIndex;
				NeighbourInfo nei2 = info.m_List[1];
				int nextInd2 = (nei2.m_PointIndex + 1) % nei2.m_Point.m_PointsCount;
				AddStrip(vertices, indices, ref indIndex, vertIndex, nei1.m_Point.m_PointsAround[nei1.m_PointIndex], nei2.m_Point.m_PointsAround[nei2.m_PointIndex], nei1.m_Point.m_PointsAround[prevInd1], nei2.m_Point.m_PointsAround[nextInd2], true);
				UpdateSkirtLeft(vertIndex, uvs, uvs2, uvs3, vertices, info, ApplyConnectionTexture(uvs4, vertIndex, nei1.m_Point, nei2.m_Point));
				vertIndex += 4;
				Connect(nei1.m_Point, prevInd1, nei2.m_Point, nei2.m_PointIndex);
			}

			if (info.m_List.Count < 3)
				continue;

			int nextInd1 = (nei1.m_PointIndex + 1) % nei1.m_Point.m_PointsCount;
			info.m_ConnectedPoints.Add(nei1.m_Point.m_PointsKeys[nextInd1]);
			if (!m_HexNeighbours[nei1.m_Point.m_PointsKeys[nextInd1]].m_ConnectedPoints.Contains(cur.Key))
			{
				info.m_StartVertIndexRight = vertIndex;
				NeighbourInfo nei3 = info.m_List[2];
				int prevInd3 = (nei3.m_PointIndex + nei3.m_Point.m_PointsCount - 1) % nei3.m_Point.m_PointsCount;
				AddStrip(vertices, indices, ref indIndex, vertIndex, nei1.m_Point.m_PointsAround[nei1.m_PointIndex], nei3.m_Point.m_PointsAround[nei3.m_PointIndex], nei1.m_Point.m_PointsAround[nextInd1], nei3.m_Point.m_PointsAround[prevInd3], false);
				UpdateSkirtRight(vertIndex, uvs, uvs2, uvs3, vertices, info, ApplyConnectionTexture(uvs4, vertIndex, nei1.m_Point, nei3.m_Point));
				vertIndex += 4;
				Connect(nei1.m_Point, nei1.m_PointIndex, nei3.m_Point, prevInd3);
			}
		}

		for (int i = 0; i < vertIndex; i++)
			normals[i] = GetVectorUp(vertices[i]);

		MeshFilter filter = GetComponent<MeshFilter>();
		m_MyMesh = filter != null ? filter.mesh : new Mesh();
		m_CachedUVs = uvs;
		m_CachedUVs2 = uvs2;
		m_CachedUVs3 = uvs3;
		m_CachedUVs4 = uvs4;
		m_CachedVertices = vertices;
		m_CachedNormals = normals;
		m_CachedIndices = indices;
		ApplyMeshData(indices, normals);
	}

	void AddStrip(Vector3[] vertices, int[] indices, ref int indIndex, int vertIndex, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, bool left)
	{
		AddVertex(vertices, vertIndex, p0);
		AddVertex(vertices, vertIndex + 1, p1);
		AddVertex(vertices, vertIndex + 2, p2);
		AddVertex(vertices, vertIndex + 3, p3);
		if (left)
		{
			AddPolygon(indices, ref indIndex, vertIndex + 2, vertIndex + 1, vertIndex);
			AddPolygon(indices, ref indIndex, vertIndex + 2, vertIndex + 3, vertIndex + 1);
		}
		else
		{
			AddPolygon(indices, ref indIndex, vertIndex, vertIndex + 1, vertIndex + 2);
			AddPolygon(indices, ref indIndex, vertIndex + 1, vertIndex + 3, vertIndex + 2);
		}
	}

	static void Connect(PointInfoSkirt p1, int edge1, PointInfoSkirt p2, int edge2)
	{
		p1.m_ConnectedHex[edge1] = p2;
		p1.m_ConnectionTypes[edge1] = HexConnectionType.Open;
		p2.m_ConnectedHex[edge2] = p1;
		p2.m_ConnectionTypes[edge2] = HexConnectionType.Open;
	}

	/// <summary>
	/// Puts the indices and normals into the mesh, after the vertices and the texture channels.
	/// </summary>
	protected virtual void ApplyMeshData(int[] inds, Vector3[] normals)
	{
		m_CachedIndices = inds;
		m_CachedNormals = normals;
		ApplyVertexData();
		m_MyMesh.triangles = inds;
		m_MyMesh.normals = normals;
	}

	protected void ApplyVertexData()
	{
		if (m_MyMesh == null || m_CachedVertices == null)
			return;
		m_MyMesh.vertices = m_CachedVertices;
		m_MyMesh.uv = m_CachedUVs;
		m_MyMesh.uv2 = m_CachedUVs2;
		m_MyMesh.uv3 = m_CachedUVs3;
		m_MyMesh.uv4 = m_CachedUVs4;
	}

	protected void RecalculateNormals()
	{
		if (m_CachedVertices == null)
			return;
		for (int i = 0; i < m_CachedVertices.Length; i++)
			m_CachedNormals[i] = GetVectorUp(m_CachedVertices[i]);
		if (m_MyMesh != null)
			m_MyMesh.normals = m_CachedNormals;
	}

	protected static void AddVertex(Vector3[] vertices, int index, Vector3 pos)
	{
		vertices[index] = pos;
	}

	protected static void AddOneIndex(int[] indices, ref int indIndex, int index)
	{
		indices[indIndex++] = index;
	}

	protected static void AddPolygon(int[] indices, ref int indIndex, int a, int b, int c)
	{
		indices[indIndex++] = a;
		indices[indIndex++] = b;
		indices[indIndex++] = c;
	}

	#region Textures
	/// <summary>
	/// Points the cell's top vertices at the grid type's square of the terrain atlas: spread over
	/// the square, or all at its middle (a plain colour).
	/// </summary>
	protected void ApplyTextureToHex(PointInfoSkirt info, GridType type, Vector2[] uvs, Vector3[] vertices, bool spread = true)
	{
		if (uvs == null)
			return;
		float size = 1f / c_AtlasSize;
		Vector2 middle = new Vector2(((int)type % c_AtlasSize + 0.5f) * size, ((int)type / c_AtlasSize + 0.5f) * size);
		int count = info.m_PointsCount;
		for (int i = 0; i < count; i++)
		{
			Vector2 uv = middle;
			if (spread)
			{
				float ang = i * Mathf.PI * 2f / count;
				uv += new Vector2(Mathf.Sin(ang), Mathf.Cos(ang)) * size * 0.45f;
			}
			uvs[info.m_StartVertIndex + i] = uv;
		}
	}

	/// <summary>
	/// The fourth channel carries the road flag (x) and the building mask (y) of a cell.
	/// </summary>
	protected void ApplySolidTexture(Vector2[] uvs4, PointInfoSkirt info, int value)
	{
		if (uvs4 == null)
			return;
		for (int i = 0; i < info.m_PointsCount; i++)
			uvs4[info.m_StartVertIndex + i] = new Vector2(value, uvs4[info.m_StartVertIndex + i].y);
	}

	/// <summary>
	/// Marks a strip as road when both cells are roads; returns that.
	/// </summary>
	protected bool ApplyConnectionTexture(Vector2[] uvs4, int vertIndex, PointInfoSkirt p1, PointInfoSkirt p2)
	{
		bool road = IsRoad(p1) && IsRoad(p2);
		if (uvs4 != null)
			for (int i = 0; i < 4; i++)
				uvs4[vertIndex + i] = new Vector2(road ? 1 : 0, 0);
		return road;
	}

	protected bool ApplyConnectionTriangle(Vector2[] uvs4, int vertIndex, PointInfoSkirt p1, PointInfoSkirt p2, PointInfoSkirt p3)
	{
		bool road = IsRoad(p1) && IsRoad(p2) && IsRoad(p3);
		if (uvs4 != null)
			for (int i = 0; i < 3; i++)
				uvs4[vertIndex + i] = new Vector2(road ? 1 : 0, 0);
		return road;
	}

	void CopyVertex(int to, PointInfoSkirt hex, int corner, Vector2[] uvs, Vector2[] uvs2, Vector2[] uvs3, Vector3[] vertices)
	{
		int from = hex.m_StartVertIndex + corner;
		vertices[to] = vertices[from];
		uvs[to] = uvs[from];
		uvs2[to] = uvs2[from];
		uvs3[to] = uvs3[from];
	}

	/// <summary>
	/// The corner triangle follows the cells' corners (their height and texture).
	/// </summary>
	protected void UpdateSkirtTriangle(int vertIndex, Vector2[] uvs, Vector2[] uvs2, Vector2[] uvs3, Vector3[] vertices, HexNeighbours info, bool road)
	{
		if (info.m_List.Count != 3 || vertIndex == 0)
			return;
		for (int i = 0; i < 3; i++)
			CopyVertex(vertIndex + i, info.m_List[i].m_Point, info.m_List[i].m_PointIndex, uvs, uvs2, uvs3, vertices);
	}

	/// <summary>
	/// The strip on the edge between List[0] and List[1] (before the corner).
	/// </summary>
	protected void UpdateSkirtLeft(int vertIndex, Vector2[] uvs, Vector2[] uvs2, Vector2[] uvs3, Vector3[] vertices, HexNeighbours info, bool road)
	{
		NeighbourInfo n1 = info.m_List[0];
		NeighbourInfo n2 = info.m_List[1];
		CopyVertex(vertIndex, n1.m_Point, n1.m_PointIndex, uvs, uvs2, uvs3, vertices);
		CopyVertex(vertIndex + 1, n2.m_Point, n2.m_PointIndex, uvs, uvs2, uvs3, vertices);
		CopyVertex(vertIndex + 2, n1.m_Point, (n1.m_PointIndex + n1.m_Point.m_PointsCount - 1) % n1.m_Point.m_PointsCount, uvs, uvs2, uvs3, vertices);
		CopyVertex(vertIndex + 3, n2.m_Point, (n2.m_PointIndex + 1) % n2.m_Point.m_PointsCount, uvs, uvs2, uvs3, vertices);
	}

	/// <summary>
	/// The strip on the edge between List[0] and List[2] (after the corner).
	/// </summary>
	protected void UpdateSkirtRight(int vertIndex, Vector2[] uvs, Vector2[] uvs2, Vector2[] uvs3, Vector3[] vertices, HexNeighbours info, bool road)
	{
		NeighbourInfo n1 = info.m_List[0];
		NeighbourInfo n3 = info.m_List[2];
		CopyVertex(vertIndex, n1.m_Point, n1.m_PointIndex, uvs, uvs2, uvs3, vertices);
		CopyVertex(vertIndex + 1, n3.m_Point, n3.m_PointIndex, uvs, uvs2, uvs3, vertices);
		CopyVertex(vertIndex + 2, n1.m_Point, (n1.m_PointIndex + 1) % n1.m_Point.m_PointsCount, uvs, uvs2, uvs3, vertices);
		CopyVertex(vertIndex + 3, n3.m_Point, (n3.m_PointIndex + n3.m_Point.m_PointsCount - 1) % n3.m_Point.m_PointsCount, uvs, uvs2, uvs3, vertices);
	}

	/// <summary>
	/// Raised cells blend grass and mountain both ways.
	/// </summary>
	protected bool CanChangeMountainAndGrass(PointInfoSkirt info)
	{
		return info.m_HexHeight > 0;
	}

	protected static GridType GetAdditionalType(GridType type)
	{
		return type == GridType.Sand ? GridType.Grass : GridType.Sand;
	}

	protected static GridType GetAdditionalInverseType(GridType type)
	{
		return type == GridType.Grass ? GridType.Mountain : GridType.Grass;
	}

	protected static GridType GetGridTypeForHeight(int height)
	{
		return height > 0 ? GridType.Mountain : GridType.Grass;
	}

	public void ChangeTexture(PointInfoSkirt hex, GridType type)
	{
		ChangeGridType(hex, type, true, true);
	}

	protected void ChangeGridType(PointInfoSkirt hex, GridType type, bool updateMesh, bool updateNeighbours)
	{
		hex.m_GridType = type;
		if (m_CachedVertices == null)
			return;
		ApplyTextureToHex(hex, type, m_CachedUVs, m_CachedVertices, true);
		ApplyTextureToHex(hex, CanChangeMountainAndGrass(hex) ? GetAdditionalInverseType(type) : GetAdditionalType(type), m_CachedUVs2, m_CachedVertices, true);
		if (updateNeighbours)
			UpdateSkirtsAround(hex);
		if (updateMesh)
			ApplyVertexData();
	}

	void UpdateSkirtsAround(PointInfoSkirt hex)
	{
		for (int k = 0; k < hex.m_PointsCount; k++)
		{
			HexNeighbours info = GetHexTiangle(hex.m_PointsKeys[k]);
			if (info == null)
				continue;
			UpdateSkirtTriangle(info.m_StartVertIndex, m_CachedUVs, m_CachedUVs2, m_CachedUVs3, m_CachedVertices, info, false);
			if (info.m_StartVertIndexLeft != 0)
				UpdateSkirtLeft(info.m_StartVertIndexLeft, m_CachedUVs, m_CachedUVs2, m_CachedUVs3, m_CachedVertices, info, ApplyConnectionTexture(m_CachedUVs4, info.m_StartVertIndexLeft, info.m_List[0].m_Point, info.m_List[1].m_Point));
			if (info.m_StartVertIndexRight != 0)
				UpdateSkirtRight(info.m_StartVertIndexRight, m_CachedUVs, m_CachedUVs2, m_CachedUVs3, m_CachedVertices, info, ApplyConnectionTexture(m_CachedUVs4, info.m_StartVertIndexRight, info.m_List[0].m_Point, info.m_List[2].m_Point));
		}
	}
	#endregion

	#region Heights
	/// <summary>
	/// Only records the height; a change between flat and not flat is reported as a block change.
	/// </summary>
	protected void SaveNewHeight(PointInfoSkirt info, int height)
	{
		bool wasBlocked = info.m_HexHeight != 0;
		info.m_HexHeight = height;
		if (wasBlocked != (height != 0) && m_CellBlockStateWasChanged != null)
			m_CellBlockStateWasChanged(info.m_MyKey, height != 0);
	}

	/// <summary>
	/// Moves the cell's top to push cell radii above the surface (below for a negative push).
	/// </summary>
	protected void ApplyChanges(PointInfoSkirt info, float push, bool updateMesh)
	{
		Vector3 offset = GetVectorUp(info.m_CenterPoint) * push * m_Sphere_R;
		info.m_RealCenterPoint = info.m_CenterPoint + offset;
		if (m_CachedVertices == null)
			return;
		for (int i = 0; i < info.m_PointsCount; i++)
			m_CachedVertices[info.m_StartVertIndex + i] = info.m_PointsAround[i] + offset;
		UpdateSkirtsAround(info);
		if (updateMesh)
			ApplyVertexData();
	}

	protected void SetHeight(PointInfoSkirt hex, int height, bool changeTexture, bool updateMesh)
	{
		SaveNewHeight(hex, height);
		ApplyChanges(hex, height * c_PushPower, updateMesh);
		if (changeTexture)
			ChangeGridType(hex, GetGridTypeForHeight(height), updateMesh, true);
	}

	/// <summary>
	/// A height edit: the cell takes the texture of its new height.
	/// </summary>
	public void ChangeHeightWithAnimation(PointInfoSkirt hex, int value)
	{
		SetHeight(hex, hex.m_HexHeight + value, true, true);
	}

	public void ChangeHeightWithAnimation(List<PointInfoSkirt> list, int value)
	{
		for (int i = 0; i < list.Count; i++)
			SetHeight(list[i], list[i].m_HexHeight + value, false, false);
		ApplyVertexData();
	}

	public void ChangeHeight(List<PointInfoSkirt> list, int value)
	{
		ChangeHeightWithAnimation(list, value);
	}

	/// <summary>
	/// Shakes the cells for delay seconds: they rise and fall by amplitude (in cell radii) with the
	/// given angular speed (degrees a second), then return to their height.
	/// </summary>
	public IEnumerator ShakeGround(List<PointInfoSkirt> list, float delay, float speed, float amplitude)
	{
		float start = Time.time;
		while (Time.time - start < delay)
		{
			float shake = Mathf.Sin((Time.time - start) * speed * Mathf.Deg2Rad) * amplitude;
			for (int i = 0; i < list.Count; i++)
				ApplyChanges(list[i], list[i].m_HexHeight * c_PushPower + shake, false);
			ApplyVertexData();
			yield return null;
		}
		for (int i = 0; i < list.Count; i++)
			ApplyChanges(list[i], list[i].m_HexHeight * c_PushPower, false);
		ApplyVertexData();
	}
	#endregion

	#region Roads and availability
	public bool IsRoad(int key)
	{
		return m_Roads.ContainsKey(key);
	}

	public bool IsRoad(BasePointInfo info)
	{
		return info != null && m_Roads.ContainsKey(info.m_MyKey);
	}

	/// <summary>
	/// Lays a road on the cell or takes it away. uvs4 is the channel to mark (the mesh's own when
	/// null); runtime puts the change into the mesh at once.
	/// </summary>
	public virtual void ChangeRoad(BasePointInfo info, Vector2[] uvs4 = null, bool runtime = true)
	{
		bool road = !IsRoad(info.m_MyKey);
		if (road)
		{
			RoadInfo roadInfo = new RoadInfo();
			roadInfo.m_Key = info.m_MyKey;
			m_Roads.Add(info.m_MyKey, roadInfo);
		}
		else
		{
			m_Roads.Remove(info.m_MyKey);
		}

		PointInfoSkirt hex = info as PointInfoSkirt;
		if (uvs4 == null)
			uvs4 = m_CachedUVs4;
		if (hex != null && uvs4 != null)
			ApplySolidTexture(uvs4, hex, road ? 1 : 0);
		if (runtime && hex != null && m_CachedVertices != null)
		{
			UpdateSkirtsAround(hex);
			ApplyVertexData();
		}
	}

	/// <summary>
	/// Breadth-first search from endPoint over road cells. On success start (which holds the first
	/// cell) gets the cells of the shortest road path appended, ending with endPoint; the first
	/// cell needs to be a road, endPoint need not. Returns false when the roads don't join them.
	/// </summary>
	protected bool FindPathBetweenPoints(ref List<int> start, int endPoint)
	{
		Dictionary<int, int> returnPath = new Dictionary<int, int>();
		Queue<int> queue = new Queue<int>();
		returnPath.Add(endPoint, endPoint);
		queue.Enqueue(endPoint);
		while (queue.Count > 0 && !returnPath.ContainsKey(start[0]))
		{
			PointInfoSkirt hex = GetHexForKey(queue.Dequeue()) as PointInfoSkirt;
			for (int i = 0; i < hex.m_ConnectedHex.Length; i++)
			{
				PointInfoSkirt next = hex.m_ConnectedHex[i];
				if (next != null && !returnPath.ContainsKey(next.m_MyKey) && IsRoad(next.m_MyKey))
				{
					returnPath.Add(next.m_MyKey, hex.m_MyKey);
					queue.Enqueue(next.m_MyKey);
				}
			}
		}
		if (!returnPath.ContainsKey(start[0]))
			return false;
		int index = start[start.Count - 1];
		while (index != endPoint)
		{
			index = returnPath[index];
			start.Add(index);
		}
		return true;
	}

	public bool IsHexAvailable(BasePointInfo info)
	{
		return m_AvailableCells.Contains(info.m_MyKey);
	}

	public void ChangePointAvailability(BasePointInfo info)
	{
		if (!m_AvailableCells.Remove(info.m_MyKey))
			m_AvailableCells.Add(info.m_MyKey);
	}

	/// <summary>
	/// The available cell nearest the given one (itself if it is available).
	/// </summary>
	public BasePointInfo GetClosestAvailableCell(PointInfo point)
	{
		if (point == null || IsHexAvailable(point))
			return point;
		PointInfo best = point;
		float bestDist = float.MaxValue;
		for (int i = 0; i < m_AvailableCells.Count; i++)
		{
			PointInfo cell = GetHexForKey(m_AvailableCells[i]);
			if (cell == null)
				continue;
			float dist = (cell.m_CenterPoint - point.m_CenterPoint).sqrMagnitude;
			if (dist < bestDist)
			{
				bestDist = dist;
				best = cell;
			}
		}
		return best;
	}
	#endregion

	#region Masks
	/// <summary>
	/// A building's mark on its cell: the cell shows the two textures and the mask (group, index)
	/// turned by rotation.
	/// </summary>
	public void ApplyNewMaskOnHex(int key, int mask, int maskAdditional, GridType type, GridType additionalType, byte rotation, bool updateInstantly)
	{
		PointInfoSkirt hex = GetHexForKey(key) as PointInfoSkirt;
		if (hex == null || m_CachedVertices == null)
			return;
		ApplyTextureToHex(hex, type, m_CachedUVs, m_CachedVertices, true);
		ApplyTextureToHex(hex, additionalType, m_CachedUVs2, m_CachedVertices, true);
		for (int i = 0; i < hex.m_PointsCount; i++)
		{
			int corner = (i + rotation) % hex.m_PointsCount;
			m_CachedUVs4[hex.m_StartVertIndex + i] = new Vector2(m_CachedUVs4[hex.m_StartVertIndex + i].x, 1 + mask * 8 + maskAdditional + corner / 10f);
		}
		if (updateInstantly)
			ApplyVertexData();
	}

	public void RemoveMaskFromHex(int key, byte rotation)
	{
		PointInfoSkirt hex = GetHexForKey(key) as PointInfoSkirt;
		if (hex == null || m_CachedVertices == null)
			return;
		for (int i = 0; i < hex.m_PointsCount; i++)
			m_CachedUVs4[hex.m_StartVertIndex + i] = new Vector2(m_CachedUVs4[hex.m_StartVertIndex + i].x, 0);
		ChangeGridType(hex, hex.m_GridType, true, false);
	}

	public void UpdateAllMasks()
	{
		ApplyVertexData();
	}
	#endregion

	#region Helpers
	Vector3 GetRaisedCorner(PointInfo hex, int corner)
	{
		return hex.m_PointsAround[corner] + (hex.m_RealCenterPoint - hex.m_CenterPoint);
	}

	public void SaveVerticesForHex(PointInfoSkirt point, Vector3[] verts)
	{
		for (int i = 0; i < verts.Length && i < point.m_PointsCount; i++)
			verts[i] = GetRaisedCorner(point, i) * m_PlanetRadius;
	}

	public void SaveVerticesForHex(HexNeighbours nei, Vector3[] verts)
	{
		for (int i = 0; i < verts.Length; i++)
		{
			NeighbourInfo ni = nei.m_List[i % nei.m_List.Count];
			verts[i] = GetRaisedCorner(ni.m_Point, ni.m_PointIndex) * m_PlanetRadius;
		}
	}

	public void SaveVerticesForHex(EdgeNeighbours edge, Vector3[] verts)
	{
		for (int i = 0; i < verts.Length; i++)
		{
			NeighbourInfo ni = edge.m_List[(i / 2) % edge.m_List.Count];
			int corner = (ni.m_PointIndex + i % 2) % ni.m_Point.m_PointsCount;
			verts[i] = GetRaisedCorner(ni.m_Point, corner) * m_PlanetRadius;
		}
	}

	/// <summary>
	/// The corner of the cell nearest hitPoint (a local position); vert is that corner.
	/// </summary>
	public int GetClosestVerticeIndex(PointInfoSkirt point, Vector3 hitPoint, out Vector3 vert)
	{
		int best = 0;
		float bestDist = float.MaxValue;
		vert = Vector3.zero;
		for (int i = 0; i < point.m_PointsCount; i++)
		{
			Vector3 v = GetRaisedCorner(point, i) * m_PlanetRadius;
			float dist = (v - hitPoint).sqrMagnitude;
			if (dist < bestDist)
			{
				bestDist = dist;
				best = i;
				vert = v;
			}
		}
		return best;
	}
	#endregion
}
