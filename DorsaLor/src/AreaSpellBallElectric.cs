/*
 * Keeps the electric billboard in step with the ball's life. It is reset on reuse, told to finish
 * after the base destroy path, and faded by friendliness when MakeFriendSpell reports a change.
 */
using UnityEngine;

public class AreaSpellBallElectric : AreaSpellBallBase
{
	private BillboardElectricBall m_Ball;

	protected override bool MakeFriendSpell(bool friendly)
	{
		// This only acts when the base reports success, and passes that result back.
		if (base.MakeFriendSpell(friendly))
		{
			BillboardElectricBall electricBall = GetComponentInChildren<BillboardElectricBall>();
			if (electricBall != null)
			{
				electricBall.ChangeAlphaForFriend(m_Friendly);
			}
			return true;
		}
		return false;
	}

	protected override void Awake()
	{
		base.Awake();
		m_Ball = GetComponentInChildren<BillboardElectricBall>();
	}

	public override void PrepareToReuse()
	{
		base.PrepareToReuse();
		if (m_Ball != null)
		{
			m_Ball.PrepareForReuse();
		}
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
