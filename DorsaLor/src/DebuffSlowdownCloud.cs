/*
 * Slow from a water cloud that reduces both movement, through the base tick, and casting speed by
 * the same m_SlowVal, shown with a water visual.
 */
using UnityEngine;

public class DebuffSlowdownCloud : DebuffSlowdown
{
	public DebuffSlowdownCloud (float duration, float slowdownValue) : base (duration, slowdownValue)
	{
		m_BuffType = BuffType.DebuffSlowDown;
	}

	public override void UpdateBuff (float deltaTime)
	{
		base.UpdateBuff (deltaTime);

		GameMobBase gameMobBase = m_Target as GameMobBase;
		if (gameMobBase != null)
		{
			// Runs after the base sets the velocity debuff, so both stats receive the same value.
			gameMobBase.SetCastDebuffValue (m_SlowVal);
		}
	}

	protected override GameObject GetObjectPrefab ()
	{
		// Picks the friendly or enemy water prefab, placed at the target.
		return GetAppropriatePrefab (
			PrefabSpellsCommon.WaterSlowdown,
			PrefabSpellsCommon.WaterSlowdownEnemy,
			m_Target.m_Transform);
	}
}
