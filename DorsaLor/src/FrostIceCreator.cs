/*
 * Spawns randomly chosen frost crystal prefabs just ahead of the object at about CreationSpeed per
 * second, and stretches a beam child from the object toward m_CrystalPosition. Start creates the
 * beam, StopBeam hides it, and PrepareForReuse shows it again and resets the spawn accumulator.
 */
using UnityEngine;

// Way of affecting iced mobs.
public class FrostIceCreator : VisualAnimation {
	private const float CreationSpeed = 10.0f;
	private float m_Stack;
	private Transform m_BeamTransform;
	private GameObject m_BeamObj;
	public float m_Width = 1.0f;
	public float m_Forward = 1.0f;
	public Vector3 m_CrystalPosition;
	
	public void StopBeam()
	{
		m_BeamObj.SetActive(false);
	}
	
	public void PrepareForReuse()
	{
		m_BeamObj.SetActive(true);
		m_Stack	= 0.0f;
	}
	
	protected override void Start()
	{
		base.Start();
		
		m_BeamObj	= PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.FrostShot, GameManager.GetGameManager().m_BuildingManager.GetSkin(BuildingManager.SkinType.Buildings), true);
		if (m_BeamObj != null)
		{
			m_BeamTransform	= m_BeamObj.transform;
			m_BeamTransform.parent	= m_Transform;
			m_BeamTransform.localPosition	= Vector3.zero;
		}
		else
		{
			Debug.LogError("NO Prefab found " + StringBuffer.GetStringFromEnum(PrefabSpellsCommon.FrostShot));
		}
	}
	
	private void	Update()
	{
		// Fractional spawn budget: with 0.016 s frames it gains 0.16, spawns one crystal and drops
		// to -0.84, so the next crystal comes about six frames later. The cap at CreationSpeed
		// limits a long frame to at most ten spawns.
		m_Stack		+= CreationSpeed * Time.deltaTime;
		
		if (m_Stack >= CreationSpeed)
			m_Stack = CreationSpeed;
		while (m_Stack > 0.0f)
		{
			m_Stack	-= 1.0f;
			
			// Range(0, 3) yields 0, 1 or 2, picking one of three consecutive enum values starting
			// at FrostCrystal1.
			PrefabSpellsCommon type	= (PrefabSpellsCommon)((int)PrefabSpellsCommon.FrostCrystal1 + UnityEngine.Random.Range(0, 3));
			
			GameObject go	= PrefabManager.GetInstantiatedPrefab(type, m_Transform.position + m_Transform.forward * m_Forward + (UnityEngine.Random.value - 0.5f) * m_Width * m_Transform.right * 2.0f,
				                                                m_Transform.rotation, GameManager.GetGameManager().m_BuildingManager.GetSkin(BuildingManager.SkinType.Buildings));
			if (go != null)
			{
				go.transform.localScale	= Vector3.one * (UnityEngine.Random.value * 0.6f + 0.7f);
			}
		}
		
		if (m_BeamTransform != null)
		{
			Vector3 diff		= m_CrystalPosition - m_Transform.position;
			float diff_magnitude	= diff.magnitude;
			
			// Follow the target
			Vector3 local_scale_vec		= m_BeamTransform.localScale;
			local_scale_vec.z			= diff_magnitude;
			m_BeamTransform.localScale	= local_scale_vec;
			
			m_BeamTransform.LookAt(m_CrystalPosition);
		}
	}
}
