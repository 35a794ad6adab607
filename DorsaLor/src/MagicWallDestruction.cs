/*
 * Dissolves a magic wall. Init swaps in a dissolve shader and sets its position and a Manhattan
 * distance, then Update counts that distance down at 40 per second and destroys the object at
 * zero.
 */
using UnityEngine;

// Makes magic wall unreal
public class MagicWallDestruction : VisualAnimation {
	// Linear
	private const float DissapearSpeed = 40.0f;
	
	// Distance before destructing (calculated by Manhattan)
	private float m_InitialDistance;
	private Material m_Material;
	
	public void Init(BuildingMagicWall aliveBuilding, BuildingMagicWall destroyedBuilding)
	{
		MeshRenderer renderer	= GetComponent<MeshRenderer>();
		m_Material	= renderer.material;
		
		m_Material.shader		= Shader.Find("DorsaLor/Magic Wall Dissapear");
		
		m_Material.SetVector("_Position", aliveBuilding.GetLocalPosition());
		
		Vector3 diff	= aliveBuilding.m_Transform.position - destroyedBuilding.m_Transform.position;
		// Example: a difference of (3, -4, 0) gives 7, which lasts 0.175 s.
		m_InitialDistance	= Mathf.Abs(diff.x) + Mathf.Abs(diff.y) + Mathf.Abs(diff.z);
	}
	
	private void	Update()
	{
		m_InitialDistance	-= Time.deltaTime * DissapearSpeed;
		
		if (m_InitialDistance <= 0.0f)
		{
			GameObject.Destroy(gameObject);
		}
		else
		{
			m_Material.SetFloat("_DistanceLeft", m_InitialDistance);
		}
	}
}
