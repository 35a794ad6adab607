/*
 * Keeps a FrostIceCreator on the same object in step with the ball: it is reset on reuse, and its
 * beam stops after the base destroy path.
 */
using UnityEngine;

public class AreaSpellBallFrostLaser : AreaSpellBallBase
{
	private FrostIceCreator m_Ice;

	protected override void Start()
	{
		base.Start();
		m_Ice = GetComponent<FrostIceCreator>();
	}

	public override void PrepareToReuse()
	{
		base.PrepareToReuse();
		if (m_Ice != null)
		{
			m_Ice.PrepareForReuse();
		}
	}

	public override void PrepareToDestroyBall(Vector3Short direction, ushort instanceId, SpellTrigger.DestroyType type)
	{
		base.PrepareToDestroyBall(direction, instanceId, type);
		if (m_Ice != null)
		{
			m_Ice.StopBeam();
		}
	}
}
