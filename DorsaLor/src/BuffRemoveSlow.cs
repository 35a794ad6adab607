/*
 * When added, it clears the target's current slowdowns. On each update while active, it marks the
 * target so slowdown debuffs are removed.
 */
using UnityEngine;

public class BuffRemoveSlow : BuffBase {

	public BuffRemoveSlow (float duration) {
		SetDuration(duration);
	}

	public override void AddBuff (System.Collections.Generic.List<BuffBase> buffList) {

		base.AddBuff(buffList);

		m_Target.RemoveSlowdownEffects ();
	}
	
	public override void UpdateBuff (float deltaTime) {
		
		base.UpdateBuff(deltaTime);

		m_Target.SetSlowdownDebuffRemove ();
	}
}
