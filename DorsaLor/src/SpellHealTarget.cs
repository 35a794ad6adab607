/*
 * A friendly-fire heal. When the server confirms a cast, the decision-making side runs an area
 * cast of radius 2 at the touch point, and each object the cast reaches has hit points added.
 */
using UnityEngine;

public class SpellHealTarget : ActiveSpell
{
	private readonly float m_Radius = 2f;

	public SpellHealTarget(int damage, float cooldown, float powerScale)
		: base(damage, cooldown, powerScale)
	{
	}

	public override bool IsFriendlyFire()
	{
		return true;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		GameManager gameManager = GetGameManager();
		int result;
		// The decision side heals by m_Damage and broadcasts the amount that AddHitPoints leaves
		// in its ref argument. Other clients apply the amount the server sent, so all sides agree.
		if (gameManager.IsResponsibleForDecisions())
		{
			int damage = m_Damage;
			target.AddHitPoints(this, ref flag, ref damage, true);
			// The amount is narrowed to ushort, so any value above 65535 wraps before it is sent.
			SendSpellEffect(target, flag, (ushort)damage);
			result = damage;
		}
		else
		{
			int damage = damageFromServer;
			target.AddHitPoints(this, ref flag, ref damage, true);
			result = damage;
		}
		return result;
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Heal;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		CreateHeal(secondPoint);
		return true;
	}

	private void CreateHeal(Vector3 touchPoint)
	{
		GameManager gameManager = GetGameManager();
		if (gameManager.IsResponsibleForDecisions())
		{
			SpellCastArea.CastSpellAreaAtPoint(this, touchPoint, m_Radius, 1);
		}
	}
}
