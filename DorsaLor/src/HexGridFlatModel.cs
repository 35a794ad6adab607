/*
 * Rebuilds a flat hex map from a saved binary scene instead of generating it freshly.
 * CreateFlatHexes first calls OpenFileForReading, which reads the format number and zone keys, and
 * then creates only the hexes whose key is in that zone, leaving the BinaryReader open in br.
 * CreateMeshes keeps reading the same stream. When the stored vertex count matches the expected
 * size it uses the stored geometry; otherwise CreateMeshes2 rebuilds geometry with the base code
 * and applies the stored heights and types. Unless the hex count disagrees, both paths read roads,
 * cells, paths, buildings and, from format 4 on, special points, then close the file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class HexGridFlatModel : HexGridFlat {

    /// <summary>
    /// Special point kinds, stored in the file as member names.
    /// </summary>
    public enum SpecialPointType
    {
        None,
        Team_Respawn,
        Boss_Respawn,
        Goblin_Base,
        Station_Start,
        Station_Finish,
        Train_Cart,
        Flag,

    } 
    /************************************************
	 * ****  P r i v a t e       M e m b e r s    ****
	 * **********************************************/
    private Stream stream;
	/// <summary>
	/// Reader over the open scene file, shared by OpenFileForReading, CreateMeshes, CreateMeshes2
	/// and CloseFile; it can be read only between OpenFileForReading and CloseFile.
	/// </summary>
	private BinaryReader br;
	/// <summary>
	/// Format number from the first Int32 of the file; loading only tests whether it is at least 4.
	/// </summary>
	private int version;


    /************************************************
	 *****  P u b l i c       M e m b e r s      *****
	 ***********************************************/
	public static float PushPower = 0.5f;

	/// <summary>
	/// Special points by hex key, with their level and type; filled only for format 4 or later.
	/// </summary>
	public Dictionary<int, HouseType> m_AllPoints = new Dictionary<int, HouseType>();
	/// <summary>
	/// Buildings by hex key, with their mob tag and building type, read after the path list.
	/// </summary>
	public Dictionary<int, HexBuildingType> m_AllHouses = new Dictionary<int, HexBuildingType>();


    public class HouseType
    {
        public int m_Level;
        public SpecialPointType m_Type;
    }

    public class HexBuildingType
    {
        public int m_MobTag;
        public BuildingType m_Type;
    }


	/************************************************
	 ****  P r i v a t e       M e t h o d s      ****
	 ***********************************************/

    void OpenFileForReading() {
		// An empty level name falls back to New_GoblinArena, and the fallback is written back into
		// SceneLoader.
		if(string.IsNullOrEmpty(SceneLoader.m_LoadingLevelName)) 
			SceneLoader.m_LoadingLevelName = "New_GoblinArena";

		// The file name is Scene_<level>.txt, resolved to a full path by
		// PrefabManager.GetPathForFile.
		string path = PrefabManager.GetPathForFile ("Scene_" + SceneLoader.m_LoadingLevelName + ".txt");

		stream = File.OpenRead(path);
		br = new BinaryReader(stream);
		// Header in file order: format number, then the zone key count and keys; the old zone is
		// cleared first so only the file's keys remain.
		version = br.ReadInt32();

		m_AllZone.Clear();
		int count = br.ReadInt32();
		for(int i=0;i<count; i++)
			m_AllZone.Add(br.ReadInt32());
	}

	/// <summary>
	/// Closes the reader and disposes the stream; it must be the last loading step, because br
	/// cannot be read afterwards.
	/// </summary>
	void CloseFile() {
		br.Close();
		stream.Dispose();
	}



    /****  F L A T    *******/
    protected override void CreateFlatHexes()
    {
        // Opens the file first so the zone is known before any hex is created; the reader stays
        // open for CreateMeshes.
        OpenFileForReading();

        float[] dirSin = new float[6];
        float[] dirCos = new float[6];
        for (int i = 0; i < 6; i++)
        {
            float ang = (float)i * Mathf.PI * 2.0f / 6.0f;
            // Directions are pre-scaled by HexSide, giving the same six corners as the base
            // method: corner 0 at +z and the rest at 60-degree steps.
            dirSin[i] = Mathf.Sin(ang) * HexSide;
            dirCos[i] = Mathf.Cos(ang) * HexSide;
        }

        for (int j = -VertSize; j <= VertSize; j++)
        {
            for (int i = -HorSize; i <= HorSize; i++)
            {
                Vector3 center = Vector3.forward * j * HorizontalDistance + Vector3.right * (i + Mathf.Abs((j % 2) * 0.5f)) * VerticalDistance;

                int hexKey = GetKeyForVector(center);
                // Positions are generated exactly as in HexGridFlat, but any key not saved in the
                // zone is skipped, so m_Hexes holds only the saved hexes and m_AllZone is not
                // added to.
                if (!m_AllZone.Contains(hexKey))
                    continue;
                PointInfo info = CreatePointInfo();
                info.m_PointsAround = new List<Vector3>();
                info.m_CenterPoint = info.m_RealCenterPoint = center;
                info.m_NormalPoint = Vector3.up;
                info.m_MyKey = hexKey;
                m_Hexes.Add(hexKey, info);

                for (int k = 0; k < 6; k++)
                {
                    Vector3 pos = center;
                    pos.z += dirCos[k];
                    pos.x += dirSin[k];
                    info.m_PointsAround.Add(pos);
                }

            }
        }
        m_Sphere_R = HexSide;
        m_Sphere_r = m_Sphere_R * MS3 / 2;
        HexesWereGenerated();


    }

    /// <summary>
    /// Fallback for a stored vertex count that differs from the expected size: geometry comes from
    /// base.CreateMeshes, and the stored vertex, normal and index blocks are consumed only to reach
    /// the sections after them.
    /// </summary>
    void CreateMeshes2(int vertsCount)
    {
        Debug.LogWarning("CreateMeshes2 = " + vertsCount);
        base.CreateMeshes();

        Vector3[] vertices = new Vector3[vertsCount];
        Vector3[] normals = new Vector3[vertsCount];

        for (int i = 0; i < vertices.Length; i++)
        {
            float x = br.ReadSingle();
            float y = br.ReadSingle();
            float z = br.ReadSingle();
            vertices[i] = new Vector3(x, y, z);
            x = br.ReadSingle();
            y = br.ReadSingle();
            z = br.ReadSingle();
            normals[i] = new Vector3(x, y, z);
        }

        int indCount = br.ReadInt32();
        int[] indices = new int[indCount];
        for (int i = 0; i < indices.Length; i++)
            br.ReadInt32();

        int hexCount = br.ReadInt32();

        // A hex count that disagrees with the loaded hexes stops loading here; nothing after this
        // point is read.
        if (hexCount != m_Hexes.Count)
        {
            Debug.LogError("Wrong Hexes amount!! " + hexCount + " <> " + m_Hexes.Count);
            return;
        }

        for (int i = 0; i < hexCount; i++)
        {
            int key = br.ReadInt32();
            PointInfoSkirt info = m_Hexes[key] as PointInfoSkirt;
            // The stored start index is skipped, since base.CreateMeshes has just assigned its
            // own.
            br.ReadInt32();
            GridType type = (GridType)br.ReadByte();
            SaveNewHeight(info, br.ReadInt32());

            // A nonzero height is stepped one unit toward zero and then pushed by PushPower: 3
            // becomes 2 and is applied as 2 * 0.5 = 1.0, while -1 becomes 0 and is applied as 0.
            if (info.m_HexHeight != 0)
            {
                info.m_HexHeight -= (info.m_HexHeight > 0) ? 1 : -1;
                ApplyChanges(info, info.m_HexHeight * PushPower, true);
            }


            // base.CreateMeshes set every hex to Grass, so only hexes saved with another type are
            // retextured.
            if (info.m_GridType != type)
                ChangeTexture(info, type);
        }
        int neighbCount = br.ReadInt32();

        // A neighbour count mismatch is only logged; the records, four Int32 each, are skipped
        // either way.
        if (neighbCount != m_HexNeighbours.Count)
            Debug.LogError("Wrong Neighbors amount " + neighbCount + " : " + m_HexNeighbours.Count);

        for (int i = 0; i < neighbCount; i++)
        {
            br.ReadInt32();
            br.ReadInt32();
            br.ReadInt32();
            br.ReadInt32();
        }

        m_MainHouse = br.ReadInt32();
        m_MainMine = br.ReadInt32();

        int count3 = br.ReadInt32();
        for (int i = 0; i < count3; i++)
        {
            int key = br.ReadInt32();
            // Uses ChangeRoad's defaults (no uv4 array, runtime true) because the mesh was already
            // built by base.CreateMeshes.
            ChangeRoad(m_Hexes[key]);
        }


        int count = br.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            m_AvailableCells.Add(br.ReadInt32());
        }

        count = br.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            m_CellsWithTrees.Add(br.ReadInt32());
        }

        count = br.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            PathInfo pathInfo = new PathInfo();
            m_AllPaths.Add(pathInfo);

            int count2 = br.ReadInt32();
            pathInfo.m_Path = new List<int>(count2);
            for (int j = 0; j < count2; j++)
                pathInfo.m_Path.Add(br.ReadInt32());
        }

        // Building records are a hex key, a mob tag, then the building type as a string parsed
        // into BuildingType; Dictionary.Add throws if a key repeats.
        count = br.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            int key = br.ReadInt32();
            int tag = br.ReadInt32();
            string type = br.ReadString();
            HexBuildingType info = new HexBuildingType();
            info.m_MobTag = tag;
            info.m_Type = EnumHelper.ParseEnum<BuildingType>(type);

            m_AllHouses.Add(key, info);
        }


        // Special points exist only from format 4 on, as in CreateMeshes.
        if (version >= 4)
        {
            count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int key = br.ReadInt32();
                int level = br.ReadInt32();
                string type = br.ReadString();
                HouseType info = new HouseType();
                info.m_Level = level;
                info.m_Type = EnumHelper.ParseEnum<SpecialPointType>(type);
                m_AllPoints.Add(key, info);
            }
        }

        CloseFile();
    }

    public override void ChangeRoad(HexGridSphere.BasePointInfo info, Vector2[] uvs4 = null, bool runtime = true)
    {
        
        base.ChangeRoad(info, uvs4, runtime);
    }

    /// <summary>
    /// Fast path that takes the mesh straight from the file. The expected count is the
    /// 24-vertices-per-hex size that HexGridFlat.CreateMeshes allocates, so a file saved from a
    /// mesh built over the same hexes matches; 403 hexes expect 9672.
    /// </summary>
    protected override void CreateMeshes()
    {
        int count;

        MeshFilter filter = GetComponent<MeshFilter>();
        Mesh mesh = filter.mesh;
        int vertCount = m_Hexes.Count * 6 + (m_Hexes.Count * 6 * 9 / 3);

        count = br.ReadInt32();
        /****************************/
        if(count != vertCount)
        {
            Debug.LogWarning("vertices " + count + " == " + vertCount);
            // On a mismatch the rest of the load is handed to CreateMeshes2, which receives the
            // count already read.
            CreateMeshes2(count);
            return;
        }
        /****************************/

        Vector3[] vertices = new Vector3[count];
        Vector3[] normals = new Vector3[count];

        // UV channels are not stored in the file; they are recomputed below from each hex's type
        // and its corner groups.
        Vector2[] uvs = new Vector2[count];
        Vector2[] uvs2 = new Vector2[count];
        Vector2[] uvs3 = new Vector2[count];
        Vector2[] uvs4 = new Vector2[count];

        for (int i = 0; i < vertices.Length; i++)
        {
            float x = br.ReadSingle();
            float y = br.ReadSingle();
            float z = br.ReadSingle();
            vertices[i] = new Vector3(x, y, z);
            x = br.ReadSingle();
            y = br.ReadSingle();
            z = br.ReadSingle();
            normals[i] = new Vector3(x, y, z);
        }

        int indCount = br.ReadInt32();
        int[] indices = new int[indCount];
        for (int i = 0; i < indices.Length; i++)
            indices[i] = br.ReadInt32();

        int hexCount = br.ReadInt32();

        if (hexCount != m_Hexes.Count)
        {
            Debug.LogError("Wrong Hexes amount!! " + hexCount + " <> " + m_Hexes.Count);
            return;
        }

        for (int i = 0; i < hexCount; i++)
        {
            int key = br.ReadInt32();
            PointInfoSkirt info = m_Hexes[key] as PointInfoSkirt;
            info.m_StartVertIndex = br.ReadInt32();

            // The real center is the mean of the hex's stored corner vertices, so heights baked
            // into the saved positions move it: corners at y 0, 0, 0.5, 0.5, 0, 0 give a center y
            // of 1/6, about 0.167.
            info.m_RealCenterPoint = Vector3.zero;
            for (int j = 0; j < info.m_PointsAround.Count; j++)
                info.m_RealCenterPoint += vertices[info.m_StartVertIndex + j];
            info.m_RealCenterPoint /= (float)(info.m_PointsAround.Count);

			// Type and height follow the start index, as SaveToFile wrote them; texturing then
			// repeats the per-hex setup of the base CreateMeshes with the saved type.
			GridType t_type = (GridType)br.ReadByte();
			SaveNewHeight(info, br.ReadInt32());
			info.m_GridType = t_type; 
			ApplyTextureToHex(info, t_type, uvs, vertices,true);
			if (CanChangeMountainAndGrass(info))
				ApplyTextureToHex(info, GetAdditionalInverseType(t_type), uvs2, vertices,true);
			else
				ApplyTextureToHex(info, GetAdditionalType(t_type), uvs2, vertices,true);

			ApplyTextureToHex(info, GridType.Sand, uvs3, vertices,false);
			ApplySolidTexture(uvs4, info, 0);
        }
        int neighbCount = br.ReadInt32();

        if (neighbCount != m_HexNeighbours.Count)
            Debug.LogError("Wrong Neighbors amount");

        for (int i = 0; i < neighbCount; i++)
        {
            // The dictionary indexer throws KeyNotFoundException if the file names a corner group
            // that the loaded hexes did not produce.
            int key = br.ReadInt32();
            HexNeighbours info = m_HexNeighbours[key];
            info.m_StartVertIndex = br.ReadInt32();
            info.m_StartVertIndexLeft = br.ReadInt32();
            info.m_StartVertIndexRight = br.ReadInt32();
            if (info.m_List.Count == 3)
                UpdateSkirtTriangle(info.m_StartVertIndex, uvs, uvs2, uvs3, vertices, info, ApplyConnectionTriangle(uvs4, info.m_StartVertIndex, info.m_List[0].m_Point, info.m_List[1].m_Point, info.m_List[2].m_Point));


            NeighbourInfo neiInfo1 = info.m_List[0];
            int prevInd1 = neiInfo1.m_PointIndex - 1;
            if (prevInd1 < 0)
                prevInd1 += neiInfo1.m_Point.m_PointsAround.Count;

            // A stored left strip start of 0 means no strip: HexGridFlat.CreateMeshes places every
            // strip after all hex vertices, so a built strip never starts at 0.
            if (info.m_StartVertIndexLeft != 0)
            {
                NeighbourInfo neiInfo2 = info.m_List[1];

                UpdateSkirtLeft(info.m_StartVertIndexLeft, uvs, uvs2, uvs3, vertices, info, ApplyConnectionTexture(uvs4, info.m_StartVertIndexLeft, neiInfo1.m_Point, neiInfo2.m_Point));
                // Restores the edge links that HexGridFlat.CreateMeshes sets when building a left
                // strip, since those links are not in the file.
                neiInfo1.m_Point.m_ConnectedHex[prevInd1] = neiInfo2.m_Point;
                neiInfo1.m_Point.m_ConnectionTypes[prevInd1] = HexConnectionType.Open;
                neiInfo2.m_Point.m_ConnectedHex[neiInfo2.m_PointIndex] = neiInfo1.m_Point;
                neiInfo2.m_Point.m_ConnectionTypes[neiInfo2.m_PointIndex] = HexConnectionType.Open;

            }

            prevInd1 = (neiInfo1.m_PointIndex + 1) % neiInfo1.m_Point.m_PointsAround.Count;

            if (info.m_StartVertIndexRight != 0)
            {
                NeighbourInfo neiInfo3 = info.m_List[2];

                int prevInd3 = neiInfo3.m_PointIndex - 1;
                if (prevInd3 < 0)
                    prevInd3 = neiInfo3.m_Point.m_PointsAround.Count - 1;

                // Same for the right strip between the first and third hex, with the third hex's
                // previous corner wrapping from 0 to its last index.
                UpdateSkirtRight(info.m_StartVertIndexRight, uvs, uvs2, uvs3, vertices, info, ApplyConnectionTexture(uvs4, info.m_StartVertIndexRight, neiInfo1.m_Point, neiInfo3.m_Point));

                neiInfo1.m_Point.m_ConnectedHex[neiInfo1.m_PointIndex] = neiInfo3.m_Point;
                neiInfo1.m_Point.m_ConnectionTypes[neiInfo1.m_PointIndex] = HexConnectionType.Open;
                neiInfo3.m_Point.m_ConnectedHex[prevInd3] = neiInfo1.m_Point;
                neiInfo3.m_Point.m_ConnectionTypes[prevInd3] = HexConnectionType.Open;
            }

        }

        m_MainHouse = br.ReadInt32();
        m_MainMine = br.ReadInt32();


        int count3 = br.ReadInt32();
        for (int i = 0; i < count3; i++)
        {
            int key = br.ReadInt32();
            // Roads are written into the local uvs4 with runtime false, before the arrays are
            // assigned to the mesh below.
            ChangeRoad(m_Hexes[key], uvs4, false);
        }


        count = br.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            m_AvailableCells.Add(br.ReadInt32());
        }

        count = br.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            m_CellsWithTrees.Add(br.ReadInt32());
        }

        count = br.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            PathInfo pathInfo = new PathInfo();
            m_AllPaths.Add(pathInfo);

            int count2 = br.ReadInt32();
            pathInfo.m_Path = new List<int>(count2);
            for (int j = 0; j < count2; j++)
                pathInfo.m_Path.Add(br.ReadInt32());
        }

        count = br.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            int key = br.ReadInt32();
            int tag = br.ReadInt32();
            string type = br.ReadString();
            HexBuildingType info = new HexBuildingType();
            info.m_MobTag = tag;
            info.m_Type = EnumHelper.ParseEnum<BuildingType>(type);

            m_AllHouses.Add(key, info);
        }

        // Special point records are a hex key, a level and a SpecialPointType name.
        if (version >= 4)
        {
            count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int key = br.ReadInt32();
                int level = br.ReadInt32();
                string type = br.ReadString();
                HouseType info = new HouseType();
                info.m_Level = level;
                info.m_Type = EnumHelper.ParseEnum<SpecialPointType>(type);
                m_AllPoints.Add(key, info);
            }
        }

        // The file is closed before the arrays are handed to the mesh and kept in the m_Cached
        // fields.
        CloseFile();

        mesh.vertices = vertices;
        mesh.triangles = indices;
        mesh.normals = normals;
        mesh.uv = uvs;
        mesh.uv2 = uvs2;
        mesh.uv3 = uvs3;
        mesh.uv4 = uvs4;
        m_MyMesh = mesh;
        m_CachedUVs = uvs;
        m_CachedUVs2 = uvs2;
        m_CachedUVs3 = uvs3;
        m_CachedUVs4 = uvs4;
        m_CachedVertices = vertices;
        m_CachedNormals = normals;
        m_CachedIndices = indices;
    }

}
