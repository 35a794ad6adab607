using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// A trap's strike: every enemy mob within m_Radius of the cast point takes the damage.
/// </summary>
public class SpellAttackMobsInArea : SpellArea
{
	public SpellAttackMobsInArea(int damage, float cooldown, float powerScale)
		: base(damage, cooldown, powerScale)
	{
		m_DamageType = DamageType.Physic;
	}

	public SpellAttackMobsInArea(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		DamageAtPoint(firstPoint, secondPoint);
		return true;
	}

	/// <summary>
	/// my is the caster's position, p the point struck. Only the deciding side deals the damage.
	/// </summary>
	protected virtual void DamageAtPoint(Vector3 my, Vector3 p)
	{
		if (GetGameManager().IsResponsibleForDecisions())
		{
			SpellCastArea.CastSpellAreaAtPointOnlyMobs(this, p, m_Radius, SpellCastArea.EnemyFlag);
		}
	}
}
