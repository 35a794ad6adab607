using System;
using UnityEngine;

/// <summary>
/// A tower's gust: from each fire point it throws the enemy mobs within m_Radius outward, along
/// the fire point's direction.
/// </summary>
[Serializable]
public class SpellAirBlowForTower : SpellAirBlow
{
	public float m_Radius = 3f;

	private Vector3 m_Direction;

	public SpellAirBlowForTower()
	{
	}

	protected override Vector3 GetPushDirection(BaseObject target)
	{
		return m_Direction;
	}

	/// <summary>
	/// firstPoint is the fire point; secondPoint lies one unit outward from it.
	/// </summary>
	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		m_Direction = (secondPoint - firstPoint).normalized;
		if (GetGameManager().IsResponsibleForDecisions())
		{
			SpellCastArea.CastSpellAreaAtPointOnlyMobs(this, firstPoint, m_Radius, SpellCastArea.EnemyFlag);
		}
		return true;
	}
}
