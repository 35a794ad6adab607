/*
 * A running earth ball that spawns a disappear prefab on its transform when it ends, using the
 * lava variant if HasLavaEffect is true. Only the non-lava path asks the spell to explode, and
 * only on Normal or DefaultLayer. Effects work as in the earth ball: the lava child replaces the
 * visible ball until PrepareToDestroy clears it.
 */
using UnityEngine;

public class AreaSpellBallEarthRun : AreaSpellBallBase
{
	public GameObject m_VisualBall;

	private GameObject m_AdditionalEffect = null;

	public override void PrepareToDestroyBall(Vector3Short direction, ushort instanceId, SpellTrigger.DestroyType type)
	{
		if (HasLavaEffect())
		{
			PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.EarthStoneRunDisappearLava, m_Transform, m_Spell.m_Parent.GetSkinForSpells());
		}
		else
		{
			PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.EarthStoneRunDisappear, m_Transform, m_Spell.m_Parent.GetSkinForSpells());
			switch (type)
			{
				case SpellTrigger.DestroyType.Normal:
				case SpellTrigger.DestroyType.DefaultLayer:
					(m_Spell as SpellBallBase).ExplodeBall(m_Transform.localPosition, direction);
					break;
			}
		}

		// This runs last, so the effect bits are still set when the lava check runs.
		PrepareToDestroy(type, instanceId);
	}

	public override void PrepareToDestroy(SpellTrigger.DestroyType type, ushort instanceId = 0)
	{
		if (m_Effect != 0)
		{
			m_VisualBall.SetActive(true);
			m_Effect = 0;
			PrefabsBuffer.LetPrefabGo(m_AdditionalEffect, null, false);
		}

		base.PrepareToDestroy(type, instanceId);
	}

	public override void AddBallEffect(SpellTrigger.EffectsType effect)
	{
		base.AddBallEffect(effect);
		m_VisualBall.SetActive(false);
		m_AdditionalEffect = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.EarthBallRunLava, m_Spell.m_Parent.GetSkinForSpells(), true);
		Transform effTrans = m_AdditionalEffect.transform;
		effTrans.parent = m_Transform;
		effTrans.localPosition = Vector3.zero;
		effTrans.localRotation = Quaternion.identity;
	}
}
