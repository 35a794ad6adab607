/*
 * Generates a flat rectangular hex grid on the XZ plane and turns it into one Unity mesh, reusing
 * the sphere-grid pipeline of the base class. Start queues PrepareHexesAssets for when the game is
 * ready. That method prepares planet assets and queues WaitForAssets, which fills m_Hexes and
 * m_AllZone through CreateFlatHexes and then calls CreateHexes and SendReadyRequest. CreateMeshes
 * builds hex faces, corner triangles and edge strips, and records start vertex indices on hexes
 * and corner groups. SaveToFile writes those indices, the mesh and the map lists in a binary
 * layout that HexGridFlatModel reads back in the same order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class HexGridFlat : HexGridSphereWithSkirts {

	/// <summary>
	/// Edge length of each hex; the corner offsets in CreateFlatHexes are unit directions scaled by
	/// this value.
	/// </summary>
	protected const float HexSide = 0.10f;
	/// <summary>
	/// Row step: CreateFlatHexes multiplies it by the row index j along Vector3.forward (z), so
	/// rows sit 0.15 = 1.5 * HexSide apart.
	/// </summary>
	protected const float HorizontalDistance = 0.15f;
	/// <summary>
	/// Column step: it is multiplied by the column index along Vector3.right (x); 0.1732 is about
	/// HexSide times the square root of three, the width of a hex across its flat sides, so
	/// neighbours in a row touch edge to edge.
	/// </summary>
	protected const float VerticalDistance = 0.1732f;

    /// <summary>
    /// Grid half-extents: columns run from -HorSize to HorSize and rows from -VertSize to VertSize
    /// inclusive, so the defaults give 31 by 13 = 403 hexes.
    /// </summary>
    public int HorSize = 15;
    public int VertSize = 6;


    /************************************************
	 ****  P r i v a t e       M e t h o d s      ****
	 ***********************************************/

    void WaitForAssets() {
        // CreateFlatHexes fills m_Hexes and m_AllZone first, then CreateHexes runs, and
        // SendReadyRequest is issued last, after both.
        m_Hexes5Count = 0;
        CreateFlatHexes();

        CreateHexes();

        SendReadyRequest();
    }

    void PrepareHexesAssets() {
        // Uses the GameManager on a parent object when there is one, otherwise the static
        // GameManager.GetGameManager lookup.
        GameManager gm = GetComponentInParent<GameManager>();
        if (gm == null) gm = GameManager.GetGameManager();
        PrefabManager.m_Instance.PreparePlanetAssets(gm);

        // Queues the grid build as a further game-ready callback, so hexes are created only after
        // asset preparation has been requested.
        GameHelper.m_Instance.AddCallbackWhenGameIsReady(WaitForAssets);
    }


	protected override void Start() {
        // Replaces the base Start: nothing is built here, the whole build is chained through
        // game-ready callbacks, first PrepareHexesAssets and then WaitForAssets.
        GameHelper.m_Instance.AddCallbackWhenGameIsReady(PrepareHexesAssets);
	}

    public override void SaveToFile()
    {
        // Writes FlatScene.txt under Resources in Application.dataPath; every section below is an
        // Int32 count followed by its entries, so the file must be read back in exactly this
        // order.
        FileStream stream = File.Open(Application.dataPath+"/Resources/FlatScene.txt", FileMode.OpenOrCreate);
        BinaryWriter bw = new BinaryWriter(stream);
        Vector3[] verts = m_MyMesh.vertices;
        Vector3[] normals = m_MyMesh.normals;
        int[] indices = m_MyMesh.triangles;

        // Format number written first; HexGridFlatModel reads it into version and reads special
        // points only when it is 4 or more.
        bw.Write(7);

        bw.Write(m_AllZone.Count);
        for (int i = 0; i < m_AllZone.Count; i++)
            bw.Write(m_AllZone[i]);


        // Vertices are interleaved with their normals, six floats per vertex (position x, y, z,
        // then normal x, y, z), which assumes normals has the same length as verts.
        bw.Write(verts.Length);
        for (int i = 0; i < verts.Length; i++)
        {
            bw.Write(verts[i].x);
            bw.Write(verts[i].y);
            bw.Write(verts[i].z);
            bw.Write(normals[i].x);
            bw.Write(normals[i].y);
            bw.Write(normals[i].z);
        }

        bw.Write(indices.Length);
        for (int i = 0; i < indices.Length; i++)
            bw.Write(indices[i]);

        // Hex records are written only for keys in m_AllZone; the count is taken in a separate
        // first pass because it must come before the records. Each record is key, start vertex
        // index, grid type as one byte, then height.
        int count = 0;
        foreach (KeyValuePair<int, HexGridSphere.PointInfo> cur in m_Hexes) 
        {
            if (m_AllZone.Contains(cur.Key))
                count++;
        }
        bw.Write(count);
        foreach (KeyValuePair<int, HexGridSphere.PointInfo> cur in m_Hexes)
        {
            if (!m_AllZone.Contains(cur.Key))
                continue;
            PointInfoSkirt info = cur.Value as PointInfoSkirt;
            bw.Write(cur.Key);
            bw.Write(info.m_StartVertIndex);
            bw.Write((byte)info.m_GridType);
            bw.Write(((PointInfoSkirt)cur.Value).m_HexHeight);
        }

        // A corner group is saved only when every hex in its m_List belongs to m_AllZone; the same
        // test runs twice, once to count and once to write key, start index, left strip start and
        // right strip start.
        count = 0;
        foreach (KeyValuePair<int, HexNeighbours> cur in m_HexNeighbours)
        {
            bool b = true;
            for (int i = 0; i < cur.Value.m_List.Count; i++)
            {
                if (!m_AllZone.Contains(cur.Value.m_List[i].m_Point.m_MyKey))
                {
                    b = false;
                    break;
                }
            }
            if (b)
                count++;
        }
        bw.Write(count);
        foreach (KeyValuePair<int, HexNeighbours> cur in m_HexNeighbours)
        {
            bool b = true;
            for (int i = 0; i < cur.Value.m_List.Count; i++)
            {
                if (!m_AllZone.Contains(cur.Value.m_List[i].m_Point.m_MyKey))
                {
                    b = false;
                    break;
                }
            }
            if (!b)
                continue;
            bw.Write(cur.Key);
            bw.Write(cur.Value.m_StartVertIndex);
            bw.Write(cur.Value.m_StartVertIndexLeft);
            bw.Write(cur.Value.m_StartVertIndexRight);
        }

        // Then come the main house and mine values, the road hex keys, available cells, cells with
        // trees, and each path as its length followed by its hex keys.
        bw.Write(m_MainHouse);
        bw.Write(m_MainMine);


        bw.Write(m_Roads.Count);
        foreach (KeyValuePair<int, RoadInfo> cur in m_Roads)
        {
            bw.Write(cur.Key);
        }

        bw.Write(m_AvailableCells.Count);
        for (int i = 0; i < m_AvailableCells.Count; i++)
            bw.Write(m_AvailableCells[i]);

        bw.Write(m_CellsWithTrees.Count);
        for (int i = 0; i < m_CellsWithTrees.Count; i++)
            bw.Write(m_CellsWithTrees[i]);

        bw.Write(m_AllPaths.Count);
        foreach (PathInfo cur in m_AllPaths)
        {
            bw.Write(cur.m_Path.Count);
            foreach (int ind in cur.m_Path)
                bw.Write(ind);
        }
        
        bw.Close();
        stream.Close();
    }

    /****  F L A T    *******/
    protected virtual void CreateFlatHexes()
    {
        // Precomputes six corner directions at 60-degree steps: corner k lies at (sin, cos) of
        // k*60 degrees in the x/z plane, so corner 0 points along +z and corner 1 along (0.866,
        // 0.5) before scaling by HexSide.
        float[] dirSin = new float[6];
        float[] dirCos = new float[6];
        for (int i = 0; i < 6; i++)
        {
            float ang = (float)i * Mathf.PI * 2.0f / 6.0f;
            dirSin[i] = Mathf.Sin(ang);
            dirCos[i] = Mathf.Cos(ang);
        }




        for (int j = -VertSize; j <= VertSize; j++)
        {
            for (int i = -HorSize; i <= HorSize; i++)
            {
                // Odd rows shift half a column to the right; Mathf.Abs is needed because the C#
                // remainder keeps the sign, so j = -1 gives (-1 % 2) * 0.5 = -0.5, made 0.5. For j
                // = 1, i = 2 the center is x = 2.5 * 0.1732 = 0.433, z = 0.15.
                Vector3 center = Vector3.forward*j*HorizontalDistance + Vector3.right* (i + Mathf.Abs((j%2)*0.5f)) * VerticalDistance;
                
                // The key comes from the center position and indexes both m_Hexes and m_AllZone;
                // m_Hexes.Add throws if two centers produce the same key.
                int hexKey = GetKeyForVector(center);

                PointInfo info = CreatePointInfo();
                info.m_PointsAround = new List<Vector3>();
                info.m_CenterPoint = info.m_RealCenterPoint = center;
                info.m_NormalPoint = Vector3.up;
                info.m_MyKey = hexKey;
                m_Hexes.Add(hexKey, info);

                // Corners are stored in order k = 0..5 around the center; CreateMeshes builds its
                // triangle fan from this order and wraps indices at the ends for edge strips.
                for (int k = 0; k < 6; k++)
                {
                    Vector3 pos = center + (dirSin[k] * Vector3.right + dirCos[k] * Vector3.forward) * HexSide;
                    info.m_PointsAround.Add(pos);
                }

                // Every generated hex joins m_AllZone, so SaveToFile includes all of them.
                m_AllZone.Add(hexKey);
            }
        }
        // Radius fields come from HexSide and are set before HexesWereGenerated is called.
        m_Sphere_R = HexSide;
        m_Sphere_r = m_Sphere_R * MS3 / 2;
        HexesWereGenerated();

    }

    /// <summary>
    /// Every position on the plane has the same up direction, so pos is ignored.
    /// </summary>
    public override Vector3 GetVectorUp(Vector3 pos)
    {
        return Vector3.up;
    }

    /****  F L A T    *******/


    protected override void SortSmallTriangles()
    {
        // For each corner shared by several hexes, bubble-sorts m_List so that, for every
        // consecutive pair, the cross product of their corner points relative to the group center
        // points up. A pair with a negative dot against Vector3.up is swapped, and the pass
        // repeats until no swap happens.
        foreach (KeyValuePair<int, HexNeighbours> cur in m_HexNeighbours)
        {
            List<NeighbourInfo> list = cur.Value.m_List;
            // A single hex at a corner has nothing to order.
            if (list.Count < 2)
                continue;

            bool b = true;
            while (b)
            {
                b = false;
                for (int i = 0; i < list.Count - 1; i++)
                {
                    int index1 = list[i].m_PointIndex;
                    int index2 = list[i + 1].m_PointIndex;



                    Vector3 vec3 = Vector3.Cross(
                        list[i].m_Point.m_PointsAround[index1] - cur.Value.m_CenterPoint,
                        list[i + 1].m_Point.m_PointsAround[index2] - cur.Value.m_CenterPoint);

                    if (Vector3.Dot(vec3, Vector3.up) < 0)
                    {
                        b = true;
                        NeighbourInfo tempInfo = list[i];
                        list[i] = list[i + 1];
                        list[i + 1] = tempInfo;
                    }
                }

                // With three or more entries the wrap-around pair (last, first) is checked too,
                // and a wrong turn there swaps the two ends; two-entry lists skip this check.
                if (list.Count < 3)
                    continue;


                int index3 = list[list.Count - 1].m_PointIndex;
                int index4 = list[0].m_PointIndex;

                Vector3 tempVec = Vector3.Cross(
                    list[list.Count - 1].m_Point.m_PointsAround[index3] - cur.Value.m_CenterPoint,
                    list[0].m_Point.m_PointsAround[index4] - cur.Value.m_CenterPoint);

                if (Vector3.Dot(tempVec, Vector3.up) < 0)
                {
                    b = true;
                    NeighbourInfo tempInfo = list[0];
                    list[0] = list[list.Count - 1];
                    list[list.Count - 1] = tempInfo;
                }
            }


        }
    }

    /// <summary>
    /// Builds the whole surface mesh in three passes that share one running vertIndex and indIndex:
    /// hex faces, corner triangles, then edge strips between corners.
    /// </summary>
    protected override void CreateMeshes() 
    {
        // Arrays are sized per hex at 6 + 18 = 24 vertices and 12 + 24 = 36 indices, so 403 hexes
        // give 9672 vertices and 14508 indices. Slots not filled keep default zeros, and the
        // Debug.Log lines below print the array lengths beside the filled counts.
        int vertexCount = m_Hexes.Count*6 + (m_Hexes.Count*6*9/3);
        int indCount = m_Hexes.Count*12 + (m_Hexes.Count*6*12/3);

        Vector3[] vertices = new Vector3[vertexCount];
        int[] indices = new int[indCount];
        Vector3[] normals = new Vector3[vertexCount];

        Vector2[] uvs = new Vector2[vertexCount];
        Vector2[] uvs2 = new Vector2[vertexCount];
        Vector2[] uvs3 = new Vector2[vertexCount];
        Vector2[] uvs4 = new Vector2[vertexCount];
        int vertIndex = 0;
        int indIndex = 0;
        foreach (KeyValuePair<int, HexGridSphere.PointInfo> cur in m_Hexes)
        {
            PointInfoSkirt info = cur.Value as PointInfoSkirt;
            List<Vector3> list = cur.Value.m_PointsAround;

            // Remembers the hex's first vertex so its corners can be found later in the shared
            // arrays; SaveToFile writes this index.
            info.m_StartVertIndex = vertIndex;
            for (int i = 0; i < list.Count; i++)
            {
                AddVertex(vertices, vertIndex + i, list[i]);
            }

            // Fan of triangles over corners 0..4: (1,3,0), (2,3,1), (3,4,0); only a six-corner
            // cell needs the extra (4,5,0) below.
            AddPolygon(indices, ref indIndex, vertIndex + 1, vertIndex + 3, vertIndex);
            AddPolygon(indices, ref indIndex, vertIndex + 2, vertIndex + 3, vertIndex + 1);
            AddPolygon(indices, ref indIndex, vertIndex + 3, vertIndex + 4, vertIndex);
            // Every hex starts as Grass. uv gets the main type, uv2 the additional or
            // inverse-additional type depending on CanChangeMountainAndGrass, uv3 Sand, and uv4
            // solid texture index 0.
            GridType type = GridType.Grass;
            info.m_GridType = type;

            if (list.Count == 6)
                AddPolygon(indices, ref indIndex, vertIndex + 4, vertIndex + 5, vertIndex);

            ApplyTextureToHex(info, type, uvs, vertices,true);
            if (CanChangeMountainAndGrass(info))
                ApplyTextureToHex(info, GetAdditionalInverseType(type), uvs2, vertices,true);
            else
                ApplyTextureToHex(info, GetAdditionalType(type), uvs2, vertices,true);

            ApplyTextureToHex(info, GridType.Sand, uvs3, vertices,false);
            ApplySolidTexture(uvs4, info, 0);
            vertIndex += list.Count;
        }

        // Second pass: each corner shared by exactly three hexes gets one triangle from their
        // three corner points, added in m_List order, so its winding follows the order
        // SortSmallTriangles produced.
        foreach (KeyValuePair<int, HexNeighbours> cur in m_HexNeighbours)
        {
            HexNeighbours info = cur.Value;
            if (info.m_List.Count != 3)
                continue;

            info.m_StartVertIndex = vertIndex;
            for (int i = 0; i < info.m_List.Count; i++)
            {
                NeighbourInfo neighbourInfo = info.m_List[i];
                AddVertex(vertices, vertIndex + i, neighbourInfo.m_Point.m_PointsAround[neighbourInfo.m_PointIndex]);
                AddOneIndex(indices, ref indIndex, vertIndex + i);
            }
            UpdateSkirtTriangle(vertIndex, uvs, uvs2, uvs3, vertices, info, ApplyConnectionTriangle(uvs4, vertIndex, info.m_List[0].m_Point, info.m_List[1].m_Point, info.m_List[2].m_Point));
            vertIndex += info.m_List.Count;
        }


        // Third pass, edge strips: the first hex's previous corner (index 0 wraps to the last) is
        // the far end of the edge between the first and second hex. Its key goes into
        // m_ConnectedPoints, and the strip is built only if that corner has not already recorded
        // this one, so each edge is built once, by whichever of its two corners is reached first.
        foreach (KeyValuePair<int, HexNeighbours> cur in m_HexNeighbours)
        {
            HexNeighbours info = cur.Value;
            if (info.m_List.Count < 2)
                continue;

            NeighbourInfo neiInfo1 = info.m_List[0];
            int prevInd1 = neiInfo1.m_PointIndex-1;
            if (prevInd1 < 0)
                prevInd1 += neiInfo1.m_Point.m_PointsCount;

            info.m_ConnectedPoints.Add(neiInfo1.m_Point.m_PointsKeys[prevInd1]);
            if (!m_HexNeighbours[neiInfo1.m_Point.m_PointsKeys[prevInd1]].m_ConnectedPoints.Contains(cur.Key))
            {
                info.m_StartVertIndexLeft = vertIndex;
                NeighbourInfo neiInfo2 = info.m_List[1];
                int nextInd2 = (neiInfo2.m_PointIndex+1)%neiInfo2.m_Point.m_PointsCount;

                // Quad vertices: 0 and 1 are the two hexes' corners at this group; 2 and 3 are
                // their corners at the other end of the edge (the first hex's previous corner and
                // the second hex's next one).
                AddVertex(vertices, vertIndex, neiInfo1.m_Point.m_PointsAround[neiInfo1.m_PointIndex]);
                AddVertex(vertices, vertIndex + 1, neiInfo2.m_Point.m_PointsAround[neiInfo2.m_PointIndex]);
                AddVertex(vertices, vertIndex + 2, neiInfo1.m_Point.m_PointsAround[prevInd1]);
                AddVertex(vertices, vertIndex + 3, neiInfo2.m_Point.m_PointsAround[nextInd2]);

                AddPolygon(indices, ref indIndex, vertIndex + 2, vertIndex + 1, vertIndex);
                AddPolygon(indices, ref indIndex, vertIndex + 2, vertIndex + 3, vertIndex + 1);

                UpdateSkirtLeft(vertIndex, uvs, uvs2, uvs3, vertices, info, ApplyConnectionTexture(uvs4, vertIndex, neiInfo1.m_Point, neiInfo2.m_Point));
                vertIndex += 4;

                // Marks the shared edge on both hexes: slot prevInd1 on the first hex and slot
                // m_PointIndex on the second now point at each other with an Open connection.
                neiInfo1.m_Point.m_ConnectedHex[prevInd1] = neiInfo2.m_Point;
                neiInfo1.m_Point.m_ConnectionTypes[prevInd1] = HexConnectionType.Open;
                neiInfo2.m_Point.m_ConnectedHex[neiInfo2.m_PointIndex] = neiInfo1.m_Point;
                neiInfo2.m_Point.m_ConnectionTypes[neiInfo2.m_PointIndex] = HexConnectionType.Open;
            }

            // The right-side edge, between the first and third hex, exists only for three-hex
            // corners; it uses the first hex's next corner, with the same build-once check.
            if (info.m_List.Count < 3)
                continue;


            int nextInd1 = (neiInfo1.m_PointIndex + 1) % neiInfo1.m_Point.m_PointsCount;
            info.m_ConnectedPoints.Add(neiInfo1.m_Point.m_PointsKeys[nextInd1]);

            if (!m_HexNeighbours[neiInfo1.m_Point.m_PointsKeys[nextInd1]].m_ConnectedPoints.Contains(cur.Key))
            {
                info.m_StartVertIndexRight = vertIndex;
                NeighbourInfo neiInfo3 = info.m_List[2];
                int prevInd3 = neiInfo3.m_PointIndex - 1;
                if (prevInd3 < 0)
                    prevInd3 = neiInfo3.m_Point.m_PointsCount - 1;

                AddVertex(vertices, vertIndex, neiInfo1.m_Point.m_PointsAround[neiInfo1.m_PointIndex]);
                AddVertex(vertices, vertIndex + 1, neiInfo3.m_Point.m_PointsAround[neiInfo3.m_PointIndex]);
                AddVertex(vertices, vertIndex + 2, neiInfo1.m_Point.m_PointsAround[nextInd1]);
                AddVertex(vertices, vertIndex + 3, neiInfo3.m_Point.m_PointsAround[prevInd3]);

                AddPolygon(indices, ref indIndex, vertIndex, vertIndex + 1, vertIndex + 2);
                AddPolygon(indices, ref indIndex, vertIndex + 1, vertIndex + 3, vertIndex + 2);
                UpdateSkirtRight(vertIndex, uvs, uvs2, uvs3, vertices, info, ApplyConnectionTexture(uvs4, vertIndex, neiInfo1.m_Point, neiInfo3.m_Point));
                vertIndex += 4;

                neiInfo1.m_Point.m_ConnectedHex[neiInfo1.m_PointIndex] = neiInfo3.m_Point;
                neiInfo1.m_Point.m_ConnectionTypes[neiInfo1.m_PointIndex] = HexConnectionType.Open;
                neiInfo3.m_Point.m_ConnectedHex[prevInd3] = neiInfo1.m_Point;
                neiInfo3.m_Point.m_ConnectionTypes[prevInd3] = HexConnectionType.Open;
            }


        }


        // Normals are set only for filled vertices; on the flat grid every one is Vector3.up.
        for (int i = 0; i < vertIndex; i++)
            normals[i] = Vector3.up;

        // Vertices are assigned before triangles because Unity checks triangle indices against the
        // current vertex count; the same arrays are also kept in the m_Cached fields.
        MeshFilter filter = GetComponent<MeshFilter>();
        Mesh mesh = filter.mesh;
        mesh.vertices = vertices;
        mesh.triangles = indices;
        mesh.normals = normals;
        mesh.uv = uvs;
        mesh.uv2 = uvs2;
        mesh.uv3 = uvs3;
        mesh.uv4 = uvs4;
        Debug.Log("tris count = " + mesh.triangles.Length + " == " + indIndex);
        Debug.Log("Inds count = " + mesh.vertices.Length + " == " + vertIndex);

        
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
