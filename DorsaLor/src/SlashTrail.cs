/*
 * Draws a ribbon trail behind a moving transform as two rows of vertices: one row at the parent's
 * position and one offset by m_SlashHeight along its forward or up axis. SetParentTransform has to
 * be called first, because it builds the UVs and triangles once. After that, LateUpdate shifts
 * every vertex one slot back each frame and writes a new head, so the ribbon spans the last
 * SlicesCount frames.
 */
using UnityEngine;
public class SlashTrail : MonoBehaviour {
	public float m_SlashHeight = 3.0f;
	public bool m_UseForwardVector = true;
	
	public Transform m_ObjectToRotate;
	public Vector3 m_RotationSpeed;
	
	private const int SlicesCount = 10;
	
	private Transform m_ParentTransform;
	private Mesh m_Mesh;
	private Vector3[] m_Vertices;
	
	void Awake () {
		m_Mesh = GetComponent<MeshFilter>().mesh;
		// Indices 0..10 form the offset row and 11..21 the row at the parent, with the head first
		// in each row.
		m_Vertices = new Vector3[2 + SlicesCount * 2];
	}
	
	public void SetParentTransform(Transform trm){
		m_ParentTransform = trm;	
		
		
		Vector2[] uv = new Vector2[2 + SlicesCount * 2];
		// Ten quads of two triangles each give 20 triangles, which is 60 indices.
		int[] triangles = new int[(2 + SlicesCount * 2 - 2) * 3];
		
		// u runs 0..1 across the SlicesCount + 1 vertices of a row.
		float uvXstep = 1.0f / SlicesCount;
		
		Vector3 start = m_ParentTransform.position;
		int triangleIndex = 0;
		for(int i=SlicesCount + 1; i<= SlicesCount * 2 + 1; i++){
			m_Vertices[i] = start;
			
			uv[i].y = 0.0f;
			uv[i].x = (i - SlicesCount - 1) * uvXstep;
		}
		start += GetDirection() * m_SlashHeight;
		for(int i=0;i<= SlicesCount; i++){
			m_Vertices[i] = start;
			
			uv[i].y = 1.0f; 
			uv[i].x = i * uvXstep;
		}
		
		for(int i=0;i<SlicesCount; i++){
			triangles[triangleIndex++] = i;
			triangles[triangleIndex++] = i + 1;
			triangles[triangleIndex++] = i + SlicesCount + 1;
			
			triangles[triangleIndex++] = i + 1;
			triangles[triangleIndex++] = i + SlicesCount + 1;
			triangles[triangleIndex++] = i + SlicesCount + 2;
		}
		
		m_Mesh.vertices = m_Vertices;
		m_Mesh.uv = uv;
		m_Mesh.triangles = triangles;
		m_Mesh.RecalculateBounds();
	}
	
	public Transform GetParentTransform(){
		return m_ParentTransform;
	}
	
	Vector3 GetDirection(){
		if (m_UseForwardVector)
						return m_ParentTransform.forward;
		return m_ParentTransform.up;
	}
		
	public bool _Active = true;
	public bool m_Active{
		get{
			return _Active;
		}
		set{
			_Active = value;
			// Turning the trail on collapses every vertex onto the current pose, so the ribbon
			// does not stretch back to the positions it held before.
			if (_Active && m_Mesh != null){
				Vector3 start = m_ParentTransform.position;
				for(int i=SlicesCount + 1; i<= SlicesCount * 2 + 1; i++){
					m_Vertices[i] = start;
				}
				start += GetDirection() * m_SlashHeight;
				for(int i=0;i<= SlicesCount; i++){
					m_Vertices[i] = start;
				}
				
				m_Mesh.vertices = m_Vertices;
				m_Mesh.RecalculateBounds();
			}		
		}	
	}

	
	void LateUpdate () {
		for(int i=SlicesCount; i>=1; i--){
			m_Vertices[i] = m_Vertices[i-1];
		}		
		for(int i=SlicesCount * 2 + 1; i>=SlicesCount + 2; i--){
			m_Vertices[i] = m_Vertices[i-1];
		}
		
		// While inactive the rows still shift but the head stays fixed, so within ten frames the
		// ribbon shrinks to that one point.
		if (_Active){
			if (m_ObjectToRotate != null)
				m_ObjectToRotate.Rotate(m_RotationSpeed * Time.fixedDeltaTime);
			
			m_Vertices[0] = m_ParentTransform.position + GetDirection() * m_SlashHeight;
			m_Vertices[SlicesCount + 1] = m_ParentTransform.position;
		}
		
		m_Mesh.vertices = m_Vertices;
		m_Mesh.RecalculateBounds();
	}
}
