/*
 * Keeps the target immune on every update and pairs AddImmune on add with RemoveImmune on removal.
 * Unlike DebuffBase, it cannot be dispelled by friends either.
 */
using UnityEngine;

public class DebuffImmuneAcceptDamage : DebuffBase {

	public DebuffImmuneAcceptDamage(float duration) {
		SetDuration (duration);
	}
	
	public override void UpdateBuff(float deltaTime) {
        base.UpdateBuff(deltaTime);

		m_Target.ImmuneObject ();
	}

	public override void AddBuff (System.Collections.Generic.List<BuffBase> buffList)
	{
		base.AddBuff (buffList);

		m_Target.AddImmune ();
	}

	public override void RemoveBuff (System.Collections.Generic.List<BuffBase> buffList)
	{
		base.RemoveBuff (buffList);
		
		m_Target.RemoveImmune ();
	}

	public override bool CanBeDispelledFromFriend ()
	{
		return false;
	}
}
