/*
 * Adds a pollen effect on the target to DebuffSmokeGrenade's attach and detach, returning the
 * effect to the pool on detach.
 */
using UnityEngine;

public class DebuffPollen : DebuffSmokeGrenade {

	private GameObject m_PollenEffect;

	public DebuffPollen(float duration) : base(duration) {
	}
	
	protected override void AttachAnimation ()
	{
		base.AttachAnimation ();

		// Created after the base attach, so the pollen effect sits on top of whatever the base
		// shows.
		m_PollenEffect = InstantiatedPrefabAtParent (PrefabSpellsCommon.Druid_Pollen_onEnemy, m_Target.m_Transform);
	}
	
	protected override void DetachAnimation ()
	{
		base.DetachAnimation ();

		if (m_PollenEffect != null)
		{
			PrefabsBuffer.LetPrefabGo (m_PollenEffect);
		}
	}
}
