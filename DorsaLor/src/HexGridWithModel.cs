/*
 * Builds the planet's mesh from a binary scene file instead of generating it. The file is read in
 * a fixed order: an optional format version, vertex positions and normals, triangle indices,
 * per-hex records, neighbour records, main house and mine, road hexes, available cells, tree cells
 * and, from version 3, paths. Each hex record fills its hex's start vertex, centre, height and
 * terrain type, and paints four UV sets. Each neighbour record builds skirt strips and links
 * adjacent hexes. The filled arrays are then assigned to the attached mesh and cached on the base
 * class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class HexGridWithModel : HexGridSphereWithSkirts
{

	public string SceneName = "Planet";




	/// <summary>
	/// m_Hexes and m_HexNeighbours must already hold entries matching the file, because records
	/// look them up by stored index.
	/// </summary>
	protected override void CreateMeshes()
	{
        string path = PrefabManager.GetPathForFile("Scene_PlanetNew.txt");
        Stream sr = File.OpenRead(path);
		BinaryReader sr2 = new BinaryReader(sr);

		int version;
		int firstInt = sr2.ReadInt32();

		// The file begins with either a version or the vertex count. A first value above 100 is
		// taken as the count of a version-0 file, so 2000 gives version 0 with 2000 vertices. A
		// value of 5 gives version 5, and the count is read next.
		if( firstInt > 100 )
		{
			version = 0;
		}
		else
		{
			version = firstInt;
			firstInt = sr2.ReadInt32();
		}



		//////VERTICES, NORMALS, UV
		Vector3[] vertices = new Vector3[firstInt];
		Vector3[] normals = new Vector3[firstInt];
		// The four UV sets are not stored in the file. They start zeroed and are filled per hex
		// and per neighbour strip below, and uvs4 also receives road painting.
		Vector2[] uvs = new Vector2[firstInt];
		Vector2[] uvs2 = new Vector2[firstInt];
		Vector2[] uvs3 = new Vector2[firstInt];
		Vector2[] uvs4 = new Vector2[firstInt];
		for( int i = 0; i < vertices.Length; i++ )
		{
			// Each vertex record is six floats, position then normal, so these two reads must stay
			// in this order.
			vertices[i] = new Vector3(sr2.ReadSingle(), sr2.ReadSingle(), sr2.ReadSingle());
			normals[i] = new Vector3(sr2.ReadSingle(), sr2.ReadSingle(), sr2.ReadSingle());
		}



		//////INDICES
		int indsCount = sr2.ReadInt32();
		// These indices become the mesh triangles unchanged, so they refer to positions in the
		// vertices array above.
		int[] indices = new int[indsCount];
		for( int i = 0; i < indices.Length; i++ )
		{
			indices[i] = sr2.ReadInt32();
		}



		//////HEXES, SKIRTS
        int hexesCount = sr2.ReadInt32();
		// A count that differs from the grid's hex list stops loading before any mesh data is
		// assigned, which leaves the mesh as it was.
		if( hexesCount != m_Hexes.Count )
		{
			Debug.LogError( "Wrong Hexes amount!! " + hexesCount + " <> " + m_Hexes.Count );
			sr2.Close();
			sr.Dispose();
			return;
		}

		float MINHEIGHT = 0.5f * m_Sphere_R;

		for( int hexes_i = 0; hexes_i < hexesCount; hexes_i++ )
		{
			int hexIndex = sr2.ReadInt32();
			// Each record carries its own hex index, so records may come in any order, but every
			// index must be within m_Hexes.
			PointInfoSkirt pil = m_Hexes[hexIndex] as PointInfoSkirt;
			pil.m_StartVertIndex = sr2.ReadInt32();
			
			// The centre is the average of this hex's own corner vertices, which lie consecutively
			// from m_StartVertIndex.
			pil.m_RealCenterPoint = Vector3.zero;
			for( int point_i = 0; point_i < pil.m_PointsCount; point_i++ )
			{
				pil.m_RealCenterPoint += vertices[pil.m_StartVertIndex + point_i];
			}
			pil.m_RealCenterPoint /= (float) pil.m_PointsCount;

			// Height is the distance above radius 1 counted in MINHEIGHT steps and rounded to
			// nearest. With MINHEIGHT 0.25 and magnitude 1.6, 0.6 / 0.25 + 0.5 = 2.9, which gives
			// 2. Below radius 1, the cast truncates toward zero.
			SaveNewHeight( pil, (int)((vertices[pil.m_StartVertIndex].magnitude - 1) / MINHEIGHT + 0.5f) );

			GridType unit_grid = (GridType) sr2.ReadByte();
			pil.m_GridType = unit_grid;
			
			ApplyTextureToHex( pil, unit_grid, uvs, vertices );
            // The second UV set gets the inverse extra type when mountain and grass may switch on
            // this hex, and the regular extra type otherwise.
            if (CanChangeMountainAndGrass(pil))
            {
                ApplyTextureToHex( pil, GetAdditionalInverseType(unit_grid), uvs2, vertices );
            }
            else
            {
                ApplyTextureToHex( pil, GetAdditionalType(unit_grid), uvs2, vertices );
            }
            // The third set always paints sand, and the fourth starts each hex at solid value 0
            // before roads are painted later.
            ApplyTextureToHex( pil, GridType.Sand, uvs3, vertices, false );
            ApplySolidTexture( uvs4, pil, 0 );
		}
		
		

		int neiCount = sr2.ReadInt32();
		// Unlike the hex check, a neighbour count mismatch is only logged, and reading continues
		// with the file's count.
		if( neiCount != m_HexNeighbours.Count )
		{
			Debug.LogError( "Wrong Neighbors amount" );
		}

		for( int nei_i = 0; nei_i < neiCount; nei_i++ )
		{
			int hexIndex = sr2.ReadInt32();
			// Each neighbour record joins the three hexes in m_List, each with an index into that
			// hex's points. The triangle skirt between them is always built, while the left and
			// right strips are built only when their start index is non-zero.
			HexNeighbours nei = m_HexNeighbours[hexIndex] as HexNeighbours;

			nei.m_StartVertIndex = sr2.ReadInt32();
			nei.m_StartVertIndexLeft = sr2.ReadInt32();
			nei.m_StartVertIndexRight = sr2.ReadInt32();

			//make skirt
			{
				int pointInd1 = nei.m_List[0].m_PointIndex;
				int pointInd2 = nei.m_List[1].m_PointIndex;
				int pointInd3 = nei.m_List[2].m_PointIndex;

				UpdateSkirtTriangle (
					nei.m_StartVertIndex,
					uvs,
					uvs2,
					uvs3,
					vertices,
					nei,
					ApplyConnectionTriangle( uvs4, nei.m_StartVertIndex, nei.m_List[0].m_Point, nei.m_List[1].m_Point, nei.m_List[2].m_Point )
				);


				NeighbourInfo nei1 = nei.m_List[0];
				// This is the corner before nei1's own, with wrapping: index 0 on a six-point hex
				// gives 5.
				int neiIndex = nei1.m_PointIndex - 1;
				if( neiIndex < 0 )
				{
					neiIndex += nei1.m_Point.m_PointsCount;
				}

				if( nei.m_StartVertIndexLeft != 0 )
				{
					NeighbourInfo nei2 = nei.m_List[1];

					UpdateSkirtLeft(
						nei.m_StartVertIndexLeft,
						uvs,
						uvs2,
						uvs3,
						vertices,
						nei,
						ApplyConnectionTexture( uvs4, nei.m_StartVertIndexLeft, nei1.m_Point, nei2.m_Point )
					);

					// The left strip opens nei1 and nei2 to each other, nei1 through the edge
					// before its point and nei2 through the edge at its point.
					nei1.m_Point.m_ConnectedHex[neiIndex] = nei2.m_Point;
					nei1.m_Point.m_ConnectionTypes[neiIndex] = HexConnectionType.Open;

					nei2.m_Point.m_ConnectedHex[nei2.m_PointIndex] = nei1.m_Point;
					nei2.m_Point.m_ConnectionTypes[nei2.m_PointIndex] = HexConnectionType.Open;
				}
				

                
				neiIndex = (nei1.m_PointIndex + 1) % nei1.m_Point.m_PointsCount;
				if( nei.m_StartVertIndexRight != 0 )
				{
					NeighbourInfo nei2 = nei.m_List[2];

                    // This is the edge before nei2's point, wrapping to the last one: 0 on a
                    // five-point hex gives 4.
                    int neiIndex2 = nei2.m_PointIndex - 1;
                    if( neiIndex2 < 0 )
                    {
                        neiIndex2 = nei2.m_Point.m_PointsCount - 1;
                    } 

                    UpdateSkirtRight(
						nei.m_StartVertIndexRight,
						uvs,
						uvs2,
						uvs3,
						vertices,
						nei,
						ApplyConnectionTexture( uvs4, nei.m_StartVertIndexRight, nei1.m_Point, nei2.m_Point )
					);

					// The right strip mirrors the left: it opens nei1's edge at its own point and
					// nei2's edge before its point.
					nei1.m_Point.m_ConnectedHex[nei1.m_PointIndex] = nei2.m_Point;
					nei1.m_Point.m_ConnectionTypes[nei1.m_PointIndex] = HexConnectionType.Open;

                    nei2.m_Point.m_ConnectedHex[neiIndex2] = nei1.m_Point;
                    nei2.m_Point.m_ConnectionTypes[neiIndex2] = HexConnectionType.Open;
                }
			}
		}

        // Version 5 and later store the main house and mine before the road list and skip painting
        // a road on the main house hex. Older files store the road list first.
        if (version >= 5)
        {
            m_MainHouse = sr2.ReadInt32();
            m_MainMine = sr2.ReadInt32();
            int count = sr2.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int hexIndex = sr2.ReadInt32();
                if (hexIndex != m_MainHouse)
                    ChangeRoad(m_Hexes[hexIndex], uvs4, false);
            }
        }
        else
        {
            int count = sr2.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int hexIndex = sr2.ReadInt32();
                ChangeRoad(m_Hexes[hexIndex], uvs4, false);
            }

            m_MainHouse = sr2.ReadInt32();
            m_MainMine = sr2.ReadInt32();
        }

        // Available and tree cells are added to the existing collections, so any prior contents
        // are kept.
        int count2 = sr2.ReadInt32();
        for( int i = 0; i < count2; i++ )
        {
            int hexIndex = sr2.ReadInt32();
            m_AvailableCells.Add(hexIndex);
        }

        count2 = sr2.ReadInt32();
        for (int i = 0; i < count2; i++)
        {
            int hexIndex = sr2.ReadInt32();
            m_CellsWithTrees.Add(hexIndex);
        }

        // Path lists exist only from version 3, and older files end after the tree cells.
        if (version >= 3)
        {
            count2 = sr2.ReadInt32();
            for (int i = 0; i < count2; i++)
            {
                PathInfo pi = new PathInfo();
                m_AllPaths.Add(pi);
                int count3 = sr2.ReadInt32();
                pi.m_Path = new List<int>(count3);
                for (int j = 0; j < count3; j++)
                {
                    pi.m_Path.Add(sr2.ReadInt32());
                }
            }
        }


        // The reader and stream are closed here, so everything the mesh needs must already have
        // been read.
        sr2.Close();
		sr.Dispose();


		//////CREATING MESH
		var mf = GetComponent<MeshFilter>();
		Mesh myMesh = mf.mesh;
		
		// Vertices are set before triangles because Unity checks triangle indices against the
		// current vertex count.
		myMesh.vertices = vertices;
		myMesh.triangles = indices;
		myMesh.normals = normals;
		myMesh.uv = uvs;
		myMesh.uv2 = uvs2;
		myMesh.uv3 = uvs3;
		myMesh.uv4 = uvs4;

        
		
        // The same arrays are kept in the base class caches. Unity copies array data on
        // assignment, so later edits to these caches reach the mesh only when they are assigned
        // again.
        m_MyMesh = myMesh;

        m_CachedUVs = uvs;
        m_CachedUVs2 = uvs2;
        m_CachedUVs3 = uvs3;
        m_CachedUVs4 = uvs4;
        m_CachedVertices = vertices;
        m_CachedNormals = normals;
        m_CachedIndices = indices;
    }
}
