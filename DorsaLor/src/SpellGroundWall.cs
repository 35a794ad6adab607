/*
 * A neutral spell with a stored lifetime, built with zero damage and zero power scale. When the
 * server confirms creation, only the decision-making side passes the caster point and touch point
 * on to CreateGroundWall.
 */
using UnityEngine;

public class SpellGroundWall : ActiveSpell
{
	public float m_LifeTime;

	/// <summary>
	/// Damage and power scale are fixed at 0, so only cooldown and lifetime come from the caller.
	/// </summary>
	public SpellGroundWall(float cooldown, float lifeTime)
		: base(0, cooldown, 0f)
	{
		m_LifeTime = lifeTime;
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Neutral;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		if (GetGameManager().IsResponsibleForDecisions())
		{
			CreateGroundWall(firstPoint, secondPoint);
		}
		return true;
	}

	private void CreateGroundWall(Vector3 playerPositon, Vector3 touchPoint)
	{
	}
}
