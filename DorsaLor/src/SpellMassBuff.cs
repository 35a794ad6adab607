/*
 * An area spell that applies optional buffs to enemies and friends. MakeEnemyBuff and
 * MakeFriendBuff are virtual factories called on each parent change; when one returns null,
 * targets on that side get nothing and the effect returns 0. When the server confirms a cast, the
 * decision side runs the area cast at the second point and may buff the caster. Every client then
 * shows a warning circle, subject to the friend check.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellMassBuff : SpellArea
{
	protected float m_Duration;

	private BuffBase m_EnemyBuff;

	private BuffBase m_FriendBuff;

	/// <summary>
	/// Cooldown and power scale are fixed at 0 for this constructor.
	/// </summary>
	public SpellMassBuff(int damage, float duration)
		: base(damage, 0f, 0f)
	{
		m_Duration = duration;
	}

	public SpellMassBuff(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
	}

	protected virtual BuffBase MakeEnemyBuff()
	{
		return null;
	}

	protected virtual BuffBase MakeFriendBuff()
	{
		return null;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		m_EnemyBuff = MakeEnemyBuff();
		if (m_EnemyBuff != null)
		{
			m_EnemyBuff.m_ParentSpell = this;
		}
		m_FriendBuff = MakeFriendBuff();
		if (m_FriendBuff != null)
		{
			m_FriendBuff.m_ParentSpell = this;
		}
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Buff;
	}

	public override int GetTargetFlag()
	{
		return 1;
	}

	protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		if (m_FriendBuff != null)
		{
			target.AddBuff(m_FriendBuff);
			// Friendly hits are synchronized through SyncEffectOnTargetFriend, while enemy hits go
			// through the base enemy effect.
			return SyncEffectOnTargetFriend(target, flag, damageFromServer);
		}
		return 0;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		if (m_EnemyBuff != null)
		{
			target.AddBuff(m_EnemyBuff);
			return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
		}
		return 0;
	}

	protected virtual void MakeWarningCircle(Vector3 firstPoint, Vector3 secondPoint)
	{
		GameManager gameManager = GetGameManager();
		int targetFlag = GetTargetFlag();
		// With target flag 1, the warning is shown only to players who are friends of the caster.
		if (targetFlag == 1)
		{
			if (!gameManager.IsMyFriend(gameManager.m_MyPlayer, m_Parent))
			{
				return;
			}
		}
		SpellsWarnings.MakeSpellWarning(this, secondPoint, -GetPhysicsManager().GetGravityForPosition(secondPoint), 1f, m_Parent, false);
	}

	public override float GetDurationForUI()
	{
		return m_Duration;
	}

	protected virtual void CastSpell(Vector3 firstPoint, Vector3 secondPoint)
	{
		// If the area cast reaches nobody and the flag is not 2, the caster is buffed instead.
		// With flag 1 and zero hits, the caster gets the effect.
		if (SpellCastArea.CastSpellAreaAtPoint(this, secondPoint, m_Radius, GetTargetFlag()) == 0 && GetTargetFlag() != 2)
		{
			ApplyEffectOnTarget(m_Parent);
		}
	}

	protected virtual void CastSpellPreparations(Vector3 firstPoint, Vector3 secondPoint)
	{
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			// On a refused cast only the preparation hook runs, and failure is reported.
			CastSpellPreparations(firstPoint, secondPoint);
			return false;
		}
		if (GetGameManager().IsResponsibleForDecisions())
		{
			CastSpell(firstPoint, secondPoint);
		}
		// The warning circle is shown on every side, not only the decision-making one.
		MakeWarningCircle(firstPoint, secondPoint);
		return true;
	}
}
