/*
 * An earth ball that can carry an extra effect. AddBallEffect hides the plain ball and attaches a
 * lava child. PrepareToDestroy shows the ball again and releases that child, so a reused instance
 * starts plain. On a Normal or DefaultLayer end, a ball with the lava effect leaves a lava prefab
 * instead of exploding. m_IsBig picks the large or small prefabs throughout.
 */
using UnityEngine;

public class AreaSpellBallEarth : AreaSpellBallBase
{
	public bool m_IsBig = false;
	public GameObject m_VisualBall;

	private GameObject m_AdditionalEffect = null;

	public override void PrepareToDestroyBall(Vector3Short direction, ushort instanceId, SpellTrigger.DestroyType type)
	{
		switch (type)
		{
			case SpellTrigger.DestroyType.Normal:
			case SpellTrigger.DestroyType.DefaultLayer:
				SpellEarthBalls spellEarthBalls = m_Spell as SpellEarthBalls;
				if (spellEarthBalls != null)
				{
					if (HasLavaEffect())
					{
						ExplodeLavaBall(m_Transform.localPosition, direction, m_IsBig ? PrefabSpellsCommon.StoneEarthLargeLavaStay : PrefabSpellsCommon.StoneEarthLavaStay, m_Spell);
					}
					else
					{
						spellEarthBalls.ExplodeBall(m_Transform.localPosition, direction, m_IsBig);
					}
				}
				else
				{
					(m_Spell as SpellBallBase).ExplodeBall(m_Transform.localPosition, direction);
				}
				break;
			case SpellTrigger.DestroyType.Instant:
				PrefabManager.GetInstantiatedPrefab(m_IsBig ? PrefabSpellsCommon.StoneEarthLargeInstantDisappear : PrefabSpellsCommon.StoneEarthInstantDisappear,
					m_Transform, m_Spell.m_Parent.GetSkinForSpells());
				break;
		}

		// This runs after the visuals above, unlike the base class, so m_Effect is still set when
		// HasLavaEffect is checked.
		PrepareToDestroy(type, instanceId);
	}

	public override void PrepareToDestroy(SpellTrigger.DestroyType type, ushort instanceId = 0)
	{
		// Only a ball that was given an effect has a lava child to release.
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
		m_AdditionalEffect = PrefabManager.GetInstantiatedPrefab(m_IsBig ?
			PrefabSpellsCommon.StoneEarthLargeLava : PrefabSpellsCommon.StoneEarthLava, m_Spell.m_Parent.GetSkinForSpells(), true);
		Transform effTrans = m_AdditionalEffect.transform;
		effTrans.parent = m_Transform;
		effTrans.localPosition = Vector3.zero;
		effTrans.localRotation = Quaternion.identity;
	}
}
