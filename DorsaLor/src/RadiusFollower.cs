/*
 * Keeps one shared shadow ring on whichever object last went through the static SetParent,
 * spawning the ring when none is active and placing it at that object's local pose. Each
 * instance's FixedUpdate then copies the stored target's local position and up direction.
 */
using UnityEngine;

public class RadiusFollower : VisualAnimation 
{
	static Transform m_ParentTransform;
	static GameObject m_Object;

	bool m_Up;

	public static void SetParent(BaseObject obj)
	{
		m_ParentTransform = obj.m_Transform;

		if (m_Object == null || !m_Object.activeSelf)
		{
			m_Object = PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.JudgementShadowRing, obj.GetSkinForSpells (), true);
		}
		
		Transform t = m_Object.transform;
		t.localPosition = obj.GetLocalPosition ();
		t.localRotation = obj.m_Transform.localRotation;
	}

	private void FixedUpdate()
	{
		if (m_ParentTransform != null)
		{
			m_Transform.localPosition = m_ParentTransform.localPosition;
			m_Transform.up = m_ParentTransform.up;
		}
	}
}
