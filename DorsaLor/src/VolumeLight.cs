/*
 * Turns a four-vertex quad on this object into a light-beam mesh that runs back along -Z and
 * widens by a separate angle on each side. Start builds the beam once when m_VolumeLight is empty.
 * GenerateLight either extrudes the quad's corners into a frustum or, with m_RegenerateCircle set,
 * hides the quad and passes its half-sizes to GenerateCircle, which builds an elliptical cone plus
 * a filled disc. In both cases the beam goes into a new child object, and ApplyToTheWhite tints
 * this object's own material.
 */
using UnityEngine;
public class VolumeLight : VisualAnimation {
	/// <summary>
	/// When true, the quad's renderer is hidden and the elliptical cone and disc take the place of
	/// the frustum.
	/// </summary>
	public bool m_RegenerateCircle = false;
	public float m_Length = 10.0f;
	/// <summary>
	/// Spread angles in degrees, applied through their tangents: m_LeftAngle widens the +X side,
	/// m_RightAngle the -X side, m_UpAngle the +Y side and m_DownAngle the -Y side.
	/// </summary>
	public float m_LeftAngle = 20.0f;
	public float m_RightAngle = 20.0f;
	public float m_UpAngle = 20.0f;
	public float m_DownAngle = 0.0f;
	/// <summary>
	/// Number of vertices per ring in circle mode; the ring is split into equal angle steps, 18
	/// degrees each for the default of 20.
	/// </summary>
	public int m_CircleSlices = 20;
	public Color m_Color;
	public GameObject m_VolumeLight;
	public float m_CircleScale = 1.0f;
	
	/// <summary>
	/// Below 0.01 there is no straight section. Otherwise the beam first runs this far straight
	/// back before it widens, and m_CylinderTexturePart is the v coordinate where that straight
	/// section ends.
	/// </summary>
	public float m_CylinderLength = 0.0f;
	public float m_CylinderTexturePart = 0.0f;

	public GameObject m_FakeCircle = null;
	
	protected override void Start () {
		base.Start();
		if (m_VolumeLight == null){
			GenerateLight();
		}
	}

	/// <summary>
	/// Vertex i sits at angle i * 2π / m_CircleSlices on an ellipse with radii rX and rY in the XY
	/// plane. Its far copy is pushed along a direction that starts as -Z and gains X and Y parts
	/// scaled by the tangent for that side. Rings are stored in order: near ring from 0, the
	/// optional cylinder end from m_CircleSlices, and the far ring last.
	/// </summary>
	void GenerateCircle(float rX, float rY, bool forced){
		float leftTan = Mathf.Tan(m_LeftAngle * Mathf.PI / 180.0f);
		float rightTan = Mathf.Tan(m_RightAngle * Mathf.PI / 180.0f);
		float upTan = Mathf.Tan(m_UpAngle * Mathf.PI / 180.0f);
		float downTan = Mathf.Tan(m_DownAngle * Mathf.PI / 180.0f);
		
		bool useCylinderEnd = m_CylinderLength >= 0.01f;
		
		Mesh mesh = new Mesh();
		
		Vector3[] verticies;
		Vector2[] uv;
		int[] triangles;
		if (useCylinderEnd) {
			verticies= new Vector3[m_CircleSlices * 3];
			uv= new Vector2[m_CircleSlices * 3];
			// Each slice has two bands of two triangles: near ring to cylinder end, then cylinder
			// end to far ring.
			triangles = new int[m_CircleSlices * 3 * 2 * 2];
		} else {
			verticies= new Vector3[m_CircleSlices * 2];
			uv= new Vector2[m_CircleSlices * 2];
			triangles = new int[m_CircleSlices * 3 * 2];
		}
		
		float phi = 2.0f * Mathf.PI / m_CircleSlices;
		
		float agl = 0.0f;
		int triangleIterator = 0;
		for(int i=0;i<m_CircleSlices;i++){
			float siny = Mathf.Sin(agl);
			float cosx = Mathf.Cos(agl);
			
			verticies[i] = Vector3.right * cosx * rX + Vector3.up * siny * rY;
			
			Vector3 add = -Vector3.forward; 
			// The tangent is chosen by the sign of the sine and cosine. With m_UpAngle 20 the top
			// vertex gets about (0, 0.364, -1), so at m_Length 10 its far copy lies 3.64 up and 10
			// back.
			if (siny > 0)
				add += Vector3.up * upTan * siny;
			else 
				add += Vector3.up * downTan * siny;
			
			if (cosx > 0)
				add += Vector3.right * leftTan * cosx;
			else 
				add += Vector3.right * rightTan * cosx;
			
			triangles[triangleIterator++] = i;
			triangles[triangleIterator++] = m_CircleSlices + i;
			// The modulo wraps the last slice back to vertex 0, which closes the ring.
			triangles[triangleIterator++] = (i + 1) % m_CircleSlices;
				
			triangles[triangleIterator++] = (i + 1) % m_CircleSlices;
			triangles[triangleIterator++] = m_CircleSlices + i;
			triangles[triangleIterator++] = (i + 1) % m_CircleSlices + m_CircleSlices;
			
			if (useCylinderEnd){
				triangles[triangleIterator++] = m_CircleSlices + i;
				triangles[triangleIterator++] = 2 * m_CircleSlices + i;
				triangles[triangleIterator++] = (i + 1) % m_CircleSlices + m_CircleSlices;
				
				triangles[triangleIterator++] = (i + 1) % m_CircleSlices + m_CircleSlices;
				triangles[triangleIterator++] = 2 * m_CircleSlices + i;
				triangles[triangleIterator++] = (i + 1) % m_CircleSlices + 2 * m_CircleSlices;
				
				verticies[m_CircleSlices + i] = verticies[i] -
												Vector3.forward * m_CylinderLength;
				verticies[2 * m_CircleSlices + i] = verticies[m_CircleSlices + i] +
													add * m_Length;
				
				// u alternates between 0 and 1 from one slice to the next, and v runs from 0 at
				// the near ring to 1 at the far ring.
				uv[i].x = uv[m_CircleSlices + i].x = uv[2 * m_CircleSlices + i].x = i % 2;
				uv[i].y = 0.0f;
				uv[m_CircleSlices + i].y = m_CylinderTexturePart;
				uv[2 * m_CircleSlices + i].y = 1.0f;
			} else {
				verticies[m_CircleSlices + i] = verticies[i] + add * m_Length;
				
				uv[i].x = uv[m_CircleSlices + i].x = i % 2;
				uv[i].y = 0.0f;
				uv[m_CircleSlices + i].y = 1.0f;
			}
			
			agl += phi;
		}
		
		mesh.vertices = verticies;
		mesh.triangles = triangles;
		mesh.uv = uv;
		
		GameObject go = new GameObject();
		m_VolumeLight = go;
		go.name = "VolumeLight";
		MeshFilter mf = go.AddComponent<MeshFilter>();
		mf.sharedMesh = mesh;
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		renderer.receiveShadows = false;
		renderer.sharedMaterial = PrefabManager.GetVolumeLightMat2(m_Color);
		
		Transform rocketTrm = transform;
		Transform goTrm = go.transform;
			
		goTrm.rotation = rocketTrm.rotation;
		// Setting parent keeps the child's world rotation and scale, and zeroing localPosition
		// then centres it on this object.
		goTrm.parent = rocketTrm;
		goTrm.localPosition = Vector3.zero;
		

		// Draw fake circle
		mesh = new Mesh(); 
		// The disc is a fan made of the near-ring vertices plus a centre vertex at index
		// m_CircleSlices; its texture coordinates stay at zero.
		Vector3[] verts = new Vector3[m_CircleSlices + 1];
		Vector2[] texUV = new Vector2[m_CircleSlices + 1];
		
		int[] tri = new int[m_CircleSlices * 3];
		triangleIterator = 0;
		for(int i=0; i < m_CircleSlices; i++){
			verts[i] = verticies[i];
			
			tri[triangleIterator++] = m_CircleSlices;
			tri[triangleIterator++] = (i + 1) % m_CircleSlices;
			tri[triangleIterator++] = i;
		}
		
		verts[m_CircleSlices] = Vector3.zero;
		
		mesh.vertices = verts;
		mesh.triangles = tri;
		mesh.uv = texUV;
		
		m_FakeCircle = new GameObject();
		m_FakeCircle.name = "FakeCircle";
		mf = m_FakeCircle.AddComponent<MeshFilter>();
		mf.sharedMesh = mesh;
		renderer = m_FakeCircle.AddComponent<MeshRenderer>();
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		renderer.receiveShadows = false;
		// This uses this object's own material, whose colour ApplyToTheWhite sets first.
		ApplyToTheWhite(forced);
		renderer.sharedMaterial = GetComponent<Renderer>().sharedMaterial;
		
		Transform circleTrm = m_FakeCircle.transform;
		circleTrm.rotation = rocketTrm.rotation;
		circleTrm.parent = rocketTrm;
		circleTrm.localPosition = Vector3.zero;
		circleTrm.localScale *= m_CircleScale;
	}
	
	/// <summary>
	/// Any earlier disc is removed first; only ForceGenerateLight removes an existing beam child. A
	/// quad that does not have exactly four vertices is logged and left without a beam.
	/// </summary>
	private void GenerateLight(bool forced = false){
		if (m_FakeCircle != null)
			DestroyImmediate(m_FakeCircle);
		m_FakeCircle = null;
		
		Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
		if (mesh.vertexCount != 4){
			Debug.LogError("Can't use this mesh : vertices = " + mesh.vertexCount);
			return;	
		}
		
		Transform trm = transform;
		GetComponent<Renderer>().enabled = !m_RegenerateCircle;
		if (m_RegenerateCircle){
			// The Vector3 difference is converted to Vector2, which drops Z. Corners at
			// (-0.5,-0.5) and (0.5,0.5) give (-1,-1), so with lossyScale (2, 4) the radii come out
			// as 1 and 2.
			Vector2 d = mesh.vertices[0] - mesh.vertices[1];
			GenerateCircle(Mathf.Abs(d.x) / 2.0f * trm.lossyScale.x, 
			               Mathf.Abs(d.y) / 2.0f * trm.lossyScale.y, forced);
			return;	
		}
		
		bool useCylinderEnd = m_CylinderLength >= 0.01f;
		
		Mesh lightMesh = new Mesh();
		
		Vector3[] lightVertices;
		Vector2[] lightUv;
		int[] lightTriangles;
		if (useCylinderEnd) {
			lightVertices= new Vector3[12];
			lightUv= new Vector2[12];
			// Four side faces of two triangles each need 24 indices, and the straight section adds
			// a second ring of four faces for 48 in all. Both ends stay open.
			lightTriangles = new int[48];
		} else {
			lightVertices= new Vector3[8];
			lightUv= new Vector2[8];
			lightTriangles = new int[24];	
		}
		
		for(int i=0;i<4;i++){
			// The corners are baked at world scale, because the beam child keeps a world scale of
			// one instead of inheriting this object's scale.
			lightVertices[i].x = mesh.vertices[i].x * trm.lossyScale.x; 
			lightVertices[i].y = mesh.vertices[i].y * trm.lossyScale.y;
			lightVertices[i].z = mesh.vertices[i].z * trm.lossyScale.z;
		}
		
		float leftTan = Mathf.Tan(m_LeftAngle * Mathf.PI / 180.0f);
		float rightTan = Mathf.Tan(m_RightAngle * Mathf.PI / 180.0f);
		float upTan = Mathf.Tan(m_UpAngle * Mathf.PI / 180.0f);
		float downTan = Mathf.Tan(m_DownAngle * Mathf.PI / 180.0f);
		
		int triangleIterator = 0;
		
		// Each side face joins two front corners to their copies four indices later.
		lightTriangles[triangleIterator++] = 3;
		lightTriangles[triangleIterator++] = 7;
		lightTriangles[triangleIterator++] = 0;
		
		lightTriangles[triangleIterator++] = 0;
		lightTriangles[triangleIterator++] = 7;
		lightTriangles[triangleIterator++] = 4;
		
		lightTriangles[triangleIterator++] = 1;
		lightTriangles[triangleIterator++] = 5;
		lightTriangles[triangleIterator++] = 3;
		
		lightTriangles[triangleIterator++] = 3;
		lightTriangles[triangleIterator++] = 5;
		lightTriangles[triangleIterator++] = 7;
		
		lightTriangles[triangleIterator++] = 2;
		lightTriangles[triangleIterator++] = 6;
		lightTriangles[triangleIterator++] = 1;
		
		lightTriangles[triangleIterator++] = 1;
		lightTriangles[triangleIterator++] = 6;
		lightTriangles[triangleIterator++] = 5;
		
		lightTriangles[triangleIterator++] = 0;
		lightTriangles[triangleIterator++] = 4;
		lightTriangles[triangleIterator++] = 2;
		
		lightTriangles[triangleIterator++] = 2;
		lightTriangles[triangleIterator++] = 4;
		lightTriangles[triangleIterator++] = 6;
		
		if (useCylinderEnd){
			
			// Vertices 4..7 are the front corners moved straight back by m_CylinderLength;
			// vertices 8..11 are those moved on by m_Length and spread outward.
			lightVertices[4] = lightVertices[0] - m_CylinderLength * Vector3.forward;
			lightVertices[5] = lightVertices[1] - m_CylinderLength * Vector3.forward;
			lightVertices[6] = lightVertices[2] - m_CylinderLength * Vector3.forward;
			lightVertices[7] = lightVertices[3] - m_CylinderLength * Vector3.forward;
			
			// The spread signs treat corner 0 as lower left, 1 as upper right, 2 as lower right
			// and 3 as upper left.
			lightVertices[8] = lightVertices[4] + m_Length * (-Vector3.forward
			                                                  - Vector3.up * downTan
			                                                  - Vector3.right * rightTan);
			lightVertices[9] = lightVertices[5] + m_Length * (-Vector3.forward
			                                                  + Vector3.up * upTan
			                                                  + Vector3.right * leftTan);
			lightVertices[10] = lightVertices[6] + m_Length * (-Vector3.forward
			                                                  - Vector3.up * downTan
			                                                  + Vector3.right * leftTan);
			lightVertices[11] = lightVertices[7] + m_Length * (-Vector3.forward
			                                                  + Vector3.up * upTan
			                                                  - Vector3.right * rightTan);
			
			
			// In every ring u is 1 on corners 0 and 1 and 0 on corners 2 and 3. v is 0 at the
			// front, m_CylinderTexturePart at the end of the straight section, and 1 at the far
			// end.
			lightUv[3] = new Vector2(0 ,0);
			lightUv[0] = new Vector2(1.0f , 0);
			lightUv[7] = new Vector2(0 , m_CylinderTexturePart);
			lightUv[4] = new Vector2(1.0f , m_CylinderTexturePart);
			
			lightUv[1] = new Vector2(1.0f , 0);
			lightUv[2] = new Vector2(0 , 0);
			lightUv[5] = new Vector2(1.0f , m_CylinderTexturePart);
			lightUv[6] = new Vector2(0, m_CylinderTexturePart);
			
			lightUv[11] = new Vector2(0, 1.0f);
			lightUv[8] = new Vector2(1.0f, 1.0f);	
			lightUv[9] = new Vector2(1.0f, 1.0f);
			lightUv[10] = new Vector2(0 ,1.0f);
			
			lightTriangles[triangleIterator++] = 7;
			lightTriangles[triangleIterator++] = 11;
			lightTriangles[triangleIterator++] = 4;
			
			lightTriangles[triangleIterator++] = 4;
			lightTriangles[triangleIterator++] = 11;
			lightTriangles[triangleIterator++] = 8;
			
			lightTriangles[triangleIterator++] = 5;
			lightTriangles[triangleIterator++] = 9;
			lightTriangles[triangleIterator++] = 7;
			
			lightTriangles[triangleIterator++] = 7;
			lightTriangles[triangleIterator++] = 9;
			lightTriangles[triangleIterator++] = 11;
			
			lightTriangles[triangleIterator++] = 6;
			lightTriangles[triangleIterator++] = 10;
			lightTriangles[triangleIterator++] = 5;
			
			lightTriangles[triangleIterator++] = 5;
			lightTriangles[triangleIterator++] = 10;
			lightTriangles[triangleIterator++] = 9;
			
			lightTriangles[triangleIterator++] = 4;
			lightTriangles[triangleIterator++] = 8;
			lightTriangles[triangleIterator++] = 6;
			
			lightTriangles[triangleIterator++] = 6;
			lightTriangles[triangleIterator++] = 8;
			lightTriangles[triangleIterator++] = 10;
			
		}else{
			lightVertices[4] = lightVertices[0] + m_Length * (-Vector3.forward
			                                                  - Vector3.up * downTan
			                                                  - Vector3.right * rightTan);
			lightVertices[5] = lightVertices[1] + m_Length * (-Vector3.forward
			                                                  + Vector3.up * upTan
			                                                  + Vector3.right * leftTan);
			lightVertices[6] = lightVertices[2] + m_Length * (-Vector3.forward
			                                                  - Vector3.up * downTan
			                                                  + Vector3.right * leftTan);
			lightVertices[7] = lightVertices[3] + m_Length * (-Vector3.forward
			                                                  + Vector3.up * upTan
			                                                  - Vector3.right * rightTan);
			
			lightUv[3] = new Vector2(0 ,0);
			lightUv[0] = new Vector2(1.0f , 0);
			lightUv[7] = new Vector2(0 , 1.0f);
			lightUv[4] = new Vector2(1.0f , 1.0f);
			
			lightUv[1] = new Vector2(1.0f , 0);
			lightUv[2] = new Vector2(0 , 0);
			lightUv[5] = new Vector2(1.0f , 1.0f);
			lightUv[6] = new Vector2(0, 1.0f);
		}
		
		lightMesh.vertices = lightVertices;
		lightMesh.triangles = lightTriangles;
		lightMesh.uv = lightUv;
		
		GameObject go = new GameObject();
		m_VolumeLight = go;
		go.name = "VolumeLight";
		MeshFilter mf = go.AddComponent<MeshFilter>();
		mf.sharedMesh = lightMesh;
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		renderer.receiveShadows = false;
		renderer.sharedMaterial = PrefabManager.GetVolumeLightMat(m_Color);
		
		ApplyToTheWhite(forced);
		
		Transform goTrm = go.transform;
		goTrm.rotation = trm.rotation;
		goTrm.parent = trm;
		goTrm.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Sets this object's colour to m_Color with its alpha multiplied by four, so 0.2 becomes 0.8.
	/// The forced path writes to the shared material, which changes every renderer that uses it;
	/// otherwise renderer.material gives this renderer its own copy first.
	/// </summary>
	void ApplyToTheWhite(bool forced){
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		Color color = m_Color;
		color.a *= 4.0f;
		if (forced){
			renderer.sharedMaterial.SetColor(PrefabManager.DefaultColor, color);
		} else {
			renderer.material.SetColor(PrefabManager.DefaultColor, color);
		}
	}

	/// <summary>
	/// Destroys the current beam at once and rebuilds it with forced set, so the colour is written
	/// to the shared material.
	/// </summary>
	public void ForceGenerateLight(){
	  if (m_VolumeLight){
			DestroyImmediate(m_VolumeLight);
		}
		GenerateLight(true);
	}

}
