/*
 * Swaps an object's mesh to m_LowPolyMesh when the reported distance goes past walking distance,
 * and restores the original shared mesh when it comes back. It uses a MeshFilter if one is present
 * and a SkinnedMeshRenderer otherwise.
 */
using UnityEngine;

// Changes mesh for an object when a player has passed X distance
public class MeshExchangeFromDistance : DistanceObject {
	public Mesh m_LowPolyMesh;
	private Mesh m_NormalMesh;
	
	private SkinnedMeshRenderer m_SkinnedMesh;
	private MeshFilter m_FilterMesh;
	
	// Remember normal mesh
	protected override void	Awake()
	{
		base.Awake();
		
		m_FilterMesh	= GetComponent<MeshFilter>();
		if (m_FilterMesh != null)
		{
			m_NormalMesh	= m_FilterMesh.sharedMesh;
		}
		else
		{
			// Without a MeshFilter, a SkinnedMeshRenderer is required here.
			m_SkinnedMesh	= GetComponent<SkinnedMeshRenderer>();
			m_NormalMesh	= m_SkinnedMesh.sharedMesh;
		}
	}
	
	protected override DistanceType	GetDistanceType() { return DistanceType.WalkingDistance; }

	protected override bool	Activate()
	{
		// Base returns false when the state already matches, which skips a repeat mesh assignment.
		if (!base.Activate())
			return false;
		
		if (m_FilterMesh != null)
			m_FilterMesh.sharedMesh		= m_NormalMesh;
		else
			m_SkinnedMesh.sharedMesh	= m_NormalMesh;
		return true;
	}
	
	protected override bool	Deactivate()
	{
		if (!base.Deactivate())
			return false;
		
		if (m_FilterMesh != null)
			m_FilterMesh.sharedMesh		= m_LowPolyMesh;
		else
			m_SkinnedMesh.sharedMesh	= m_LowPolyMesh;
		return true;
	}
}
