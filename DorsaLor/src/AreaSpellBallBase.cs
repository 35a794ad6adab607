/*
 * Handles how an area spell ball ends. PrepareToDestroyBall first runs PrepareToDestroy, then
 * picks visuals by destroy type: it asks a SpellBallBase spell to explode or vanish, or spawns a
 * vapor prefab at the ball's pose. Effects from AddBallEffect build up as bits in m_Effect, which
 * subclasses test.
 */
using UnityEngine;

public class AreaSpellBallBase : AreaSpellBaseVisual
{
	protected ushort m_Effect = 0;

	public virtual void PrepareToDestroyBall(Vector3Short direction, ushort instanceId, SpellTrigger.DestroyType type)
	{
		PrepareToDestroy(type, instanceId);

		switch (type)
		{
			case SpellTrigger.DestroyType.Normal:
			case SpellTrigger.DestroyType.DefaultLayer:
				SpellBallBase spell = m_Spell as SpellBallBase;
				if (spell != null)
				{
					spell.ExplodeBall(m_Transform.localPosition, direction);
				}
				break;
			case SpellTrigger.DestroyType.Vapor:
				GameObject prefab = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Vape, m_Spell.m_Parent.GetSkinForSpells(), true);
				Transform effects = prefab.transform;
				effects.localPosition = m_Transform.localPosition;
				effects.localRotation = m_Transform.localRotation;
				break;
			case SpellTrigger.DestroyType.VaporFrost:
				GameObject prefab2 = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.VapeFrost, m_Spell.m_Parent.GetSkinForSpells(), true);
				Transform effects2 = prefab2.transform;
				effects2.localPosition = m_Transform.localPosition;
				effects2.localRotation = m_Transform.localRotation;
				break;
			case SpellTrigger.DestroyType.NoCollision:
				SpellBallBase spell2 = m_Spell as SpellBallBase;
				if (spell2 != null)
				{
					spell2.PlayInstantDestruction(m_Transform, direction);
				}
				break;
		}
	}

	public virtual void AddBallEffect(SpellTrigger.EffectsType effect)
	{
		// Each effect sets the bit at its enum ordinal, so adding the same effect twice leaves the
		// mask unchanged.
		m_Effect |= (ushort)(1 << (int)effect);
	}

	protected bool HasLavaEffect()
	{
		// True only if the effect with ordinal 2 was added, since 1 << 2 is 4.
		return (m_Effect & 4) != 0;
	}

	public GameObject ExplodeLavaBall(Vector3 pos, Vector3Short direction, PrefabSpellsCommon prefabName, ElementBase spell)
	{
		GameManager gameManager = spell.GetGameManager();
		// Returns null without spawning when the point is not visible or the spell has no parent.
		if (gameManager.IsPointVisible(pos) && spell.m_Parent != null)
		{
			GameObject go = PrefabManager.GetInstantiatedPrefab(prefabName, spell.m_Parent.GetSkinForSpells(), true);
			if (go != null)
			{
				bool isDirZero = direction.IsZero();
				Transform lava = go.transform;
				lava.parent = gameManager.m_Spells;
				lava.localPosition = pos;
				// Up is the reverse of gravity at the point. It is the LookAt hint, or the facing
				// itself when there is no direction.
				Vector3 up = -spell.GetPhysicsManager().GetGravityForPosition(pos);
				if (!isDirZero)
				{
					lava.LookAt(pos + direction.GetFloatVector(), up);
				}
				else
				{
					lava.up = up;
				}
			}
			return go;
		}
		return null;
	}
}
