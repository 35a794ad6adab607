/*
 * Keeps four corner points of a quad and, on UpdateMesh, writes them into the attached mesh and
 * recalculates its bounds.
 */
using UnityEngine;

public class CellHelper : MonoBehaviour {
	private MeshFilter m_Mesh;

	public Vector3[] m_Vertices = new Vector3[4];

	private void Awake () {
		m_Mesh = GetComponent<MeshFilter>();
	}

	public void UpdateMesh () {
		m_Mesh.mesh.vertices = m_Vertices;
		m_Mesh.mesh.RecalculateBounds ();
	}

	/// <summary>
	/// Array slots are left-bottom 0, right-top 1, right-bottom 2 and left-top 3. The setters only
	/// store points until UpdateMesh is called.
	/// </summary>
	public void SetLeftTopPoint ( Vector3 v )	{
		m_Vertices[3] = v;
	}

	public void SetLeftBottomPoint ( Vector3 v )	{
		m_Vertices[0] = v;
	}

	public void SetRightTopPoint ( Vector3 v )	{
		m_Vertices[1] = v;
	}

	public void SetRightBottomPoint ( Vector3 v )	{
		m_Vertices[2] = v;
	}
}
