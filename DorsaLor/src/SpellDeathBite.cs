/*
 * A physical area bite that hits enemies around the first point and heals the caster by a fraction
 * of each hit's damage.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellDeathBite : SpellArea
{
	public float m_StealValue;

	public SpellDeathBite(int damage, float cooldown, float powerScale, float stealValue)
		: base(damage, cooldown, powerScale)
	{
		m_StealValue = stealValue;
		m_DamageType = DamageType.Physic;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		GameManager gameManager = GetGameManager();
		// The deciding side hits only live enemies, while other sides always apply the hit with
		// damageFromServer. Example: 40 damage with m_StealValue 0.25 heals 10. The int cast
		// truncates, so 0.3 of 35 heals 10.
		if (!gameManager.IsResponsibleForDecisions() || (!target.IsDead() && gameManager.IsMyEnemy(m_Parent, target)))
		{
			int damage = base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
			int heal = (int)((float)damage * m_StealValue);
			m_Parent.AddHitPoints(this, ref flag, ref heal);
			return damage;
		}
		return 0;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		GameManager gameManager = GetGameManager();
		if (gameManager.IsResponsibleForDecisions())
		{
			SpellCastArea.CastSpellAreaAtPoint(this, firstPoint, 2);
		}
		return true;
	}
}
