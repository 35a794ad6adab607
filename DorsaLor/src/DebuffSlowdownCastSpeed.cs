/*
 * Slows casting speed by m_SlowVal each tick and shows no visual.
 */
using UnityEngine;

public class DebuffSlowdownCastSpeed : AbstractDebuffValueChange
{
	public DebuffSlowdownCastSpeed (float duration, float slowdownValue) : base (duration, slowdownValue)
	{
		m_BuffType = BuffType.DebuffSlowDown;
	}

	public override void UpdateBuff (float deltaTime)
	{
		base.UpdateBuff (deltaTime);

		GameMobBase gameMobBase = m_Target as GameMobBase;
		if (gameMobBase != null)
		{
			// Affects cast speed instead of movement.
			gameMobBase.SetCastDebuffValue (m_SlowVal);
		}
	}

	protected override GameObject GetObjectPrefab ()
	{
		return null;
	}
}
