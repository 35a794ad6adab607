/*
 * Stun that draws a line effect from the caster to the target and ends the caster's channel
 * animation about a second before it expires. m_Stopping ensures the caster's animation is stopped
 * at most once, whether the buff times out or is detached early.
 */
using UnityEngine;

public class DebuffBloodControl : DebuffStunWaterSphere
{
	const float StopBeforeEnd = 1.0f;
	bool m_Stopping;

	const float DefaultSize = 14.6f;
	const float Height = 1.5f;
	GameObject m_Prefab;
	Transform m_PrefabTrm;

	public DebuffBloodControl (float duration) : base (duration)
	{
	}

	protected override void AttachEffect ()
	{
		// The same prefab is passed for both the friendly and the enemy variant.
		m_Prefab = GetAppropriatePrefab (PrefabSpellsCommon.Lamia_BloodControl,
			PrefabSpellsCommon.Lamia_BloodControl);
		var connectScr = m_Prefab.GetComponent<ConnectionLineAnimation> ();
		// Anchors the line at the target's hips bone when one exists, otherwise at the target's
		// root transform.
		var target = PrefabManager.FindChild (m_Target.m_Transform, PrefabManager.Hips);
		if (target == null)
			target = m_Target.m_Transform;
		connectScr.Init (m_Parent.m_Transform, target, Height, 0);
	}

	protected override void DetachAnimation ()
	{
		base.DetachAnimation ();
		if (m_Prefab != null)
		{
			PrefabsBuffer.LetPrefabGo (m_Prefab);
			m_Prefab = null;
		}
		// When detach comes from outside and not from the early-stop path, this buff and the
		// owning spell are shut down too.
		if (!m_Stopping)
			StopBuff ();
		m_ParentSpell.StopSpell ();
		if (!m_Stopping)
			StopBuffAnimation ();
	}

	void StopBuffAnimation ()
	{
		m_Stopping = true;
		// The parent mob's animation is assumed to be a BloodAnimation.
		GameMobBase parentMob = m_Parent as GameMobBase;
		if (parentMob != null)
		{
			var ba = parentMob.m_MobAnimation as BloodAnimation;
			ba.StopBloodControl ();
		}
	}

	public override void UpdateBuff (float deltaTime)
	{
		base.UpdateBuff (deltaTime);
		if (!m_Stopping)
		{
			// Once the remaining duration reaches 1 second or less, the caster's animation is
			// ended early. m_Stopping keeps this from repeating on later ticks and in
			// DetachAnimation.
			if (GetDuration () <= StopBeforeEnd)
			{
				StopBuffAnimation ();
			}
		}
	}
}
