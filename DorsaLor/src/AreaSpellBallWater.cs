/*
 * Keeps the water billboard in step with the ball. It is reset on reuse, faded by friendliness
 * when MakeFriendSpell succeeds, and told to finish after the base destroy path.
 */
using UnityEngine;

public class AreaSpellBallWater : AreaSpellBallBase
{
	private BillboardWaterBall m_Ball;

	protected override void Start()
	{
		base.Start();
		// The billboard is cached in Start, so calls made before Start find m_Ball null and skip
		// it.
		m_Ball = GetComponentInChildren<BillboardWaterBall>();
	}

	public override void PrepareToReuse()
	{
		base.PrepareToReuse();
		if (m_Ball != null)
		{
			m_Ball.PrepareForReuse();
		}
	}

	protected override bool MakeFriendSpell(bool friendly)
	{
		if (base.MakeFriendSpell(friendly))
		{
			if (m_Ball != null)
			{
				m_Ball.ChangeAlphaForFriend(m_Friendly);
			}
			return true;
		}
		return false;
	}

	public override void PrepareToDestroyBall(Vector3Short direction, ushort instanceId, SpellTrigger.DestroyType type)
	{
		base.PrepareToDestroyBall(direction, instanceId, type);
		if (m_Ball != null)
		{
			m_Ball.PrepareToDestroy();
		}
	}
}
