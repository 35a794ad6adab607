/*
 * Movement buff for a blink. Charging moves the owner's body 1000 units aside and spawns a spark.
 * Stopping puts the body back, spawns another spark and notifies a SpellElectricBlink parent. The
 * body transform is captured in ApplyParentChange.
 */
using UnityEngine;

public class BuffElectricBlink : BuffFastMovement
{

	private Transform m_BodyTrm;

	public BuffElectricBlink(float duration)
		: base(duration)
	{
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		GameMobBase parentMob = m_Parent as GameMobBase;
		m_BodyTrm = parentMob.m_BodyObject;
	}

	public override BuffFastMovement InitCharging(Vector3 firstPoint, Vector3 secondPoint, BaseObject target)
	{
		// hide the body of the mage !
		if (m_BodyTrm != null)
			m_BodyTrm.localPosition = Vector3.right * 1000;

		PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ElectricBigSpark, m_Parent.m_Transform, m_Parent.GetSkinForSpells());
		return base.InitCharging(firstPoint, secondPoint, target);
	}

	public override void StopCharging()
	{
		// The m_Charging guard makes repeated stops do nothing, so the restore, the callback and
		// the spark happen once.
		if (m_Charging)
		{
			base.StopCharging();
			SpellElectricBlink spell = m_ParentSpell as SpellElectricBlink;
			if (spell != null)
				spell.MovementWasStopped();

			if (m_BodyTrm != null)
				m_BodyTrm.localPosition = Vector3.zero;

			PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ElectricBigSpark, m_Parent.m_Transform, m_Parent.GetSkinForSpells());
		}
	}
}
