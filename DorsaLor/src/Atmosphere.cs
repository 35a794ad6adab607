/*
 * Builds a flat ring-shaped atmosphere halo around the planet as a mesh that always faces the
 * camera through a Billboard component. Init lays out two circles of 16 points: the outer one at
 * outerRadius with outerColor and the inner one at mediumRadius with mediumColor. It joins
 * neighbouring points into quads so the vertex colours blend across the ring. The object is
 * parented under the game manager, and the last one created is kept in the static m_Atmosphere.
 */
using UnityEngine;

public class Atmosphere {

	// Параметры атмосферы задаются через скрипты самого скина, а не из конфига
	// так что эти строчки только чтобы создать объект атмосферы а не слоёный пирог из окружностей

	const int PointsCount  = 16;
    const int TrianglesCount = 3 * 2 * PointsCount; // *3*2  -- треугольник из 3-х индексов : квадрат из 2-х треугольников : слой из двух кругов

	public static GameObject m_Atmosphere;
	
	public Atmosphere() {}

	//=====================================================================
	public static void Init(Color mediumColor, Color outerColor, float mediumRadius, float outerRadius) {

		GameManager gm 	   = GameManager.GetGameManager();

		GameObject gObj  = new GameObject("Atmosphere");
		gObj.transform.parent = gm.m_Transform;
		m_Atmosphere = gObj;

		gObj.AddComponent<Billboard>();
		MeshRenderer 	     render  = gObj.AddComponent<MeshRenderer>();
		// The material is chosen by the current planet skin, so the skin's own shaders decide how
		// the ring looks.
		render.material	   = PrefabManager.GetAtmosphereMat(gm.m_BuildingManager.GetSkin(BuildingManager.SkinType.Planet));
		render.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		render.receiveShadows    = false;

		MeshFilter 	 mFilter = gObj.AddComponent<MeshFilter>();
		Mesh 		 mesh    = new Mesh();

        Vector3[] vertices = new Vector3[2 * PointsCount];
		Color[]   colors   = new Color[2 * PointsCount];

		// 2π / 16 gives a step of 22.5 degrees between neighbouring points.
		float angle = (Mathf.PI * 2) / PointsCount;
		float alpha = 0;

		for(int i = 0; i < PointsCount; i++) {
			// Sine goes to x and cosine to y, so point 0 sits at (0, 1) and the points go
			// clockwise when seen from +z.
			Vector3 pos = new Vector3(Mathf.Sin(alpha), Mathf.Cos(alpha), 0);

			// Indices 0..15 hold the outer circle and 16..31 hold the inner one, so point i on the
			// inner circle is i + PointsCount.
			vertices[i] = pos * outerRadius;
			vertices[PointsCount + i] = pos * mediumRadius;
			colors[i] = outerColor;
			colors[PointsCount + i] = mediumColor;

			alpha += angle;
		}

		int[] triangles = new int[TrianglesCount * 2];
        int k = 0;

		// This makes one quad for each pair of neighbouring points, 0-1 up to 14-15; the last quad
		// is built separately because its second point wraps back to index 0.
		for(int i = 0; i < PointsCount - 1; i++) {
			triangles[k++] = i;
			triangles[k++] = i + 1;
            triangles[k++] = i + PointsCount;

            triangles[k++] = i + 1;
            triangles[k++] = i + 1 + PointsCount;
            triangles[k++] = i + PointsCount;
        }

        // This closing quad joins outer point 15 to outer point 0 and inner point 31 to inner
        // point 16.
        triangles[k++] = PointsCount - 1;
        triangles[k++] = 0;
        triangles[k++] = PointsCount * 2 - 1;
        triangles[k++] = 0;
        triangles[k++] = PointsCount;
        triangles[k++] = PointsCount * 2 - 1;
		
		mesh.vertices  = vertices;
		mesh.colors    = colors;
		mesh.triangles = triangles;

		mFilter.mesh   = mesh;
	}
}
