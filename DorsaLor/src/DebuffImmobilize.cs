/*
 * Immobilizes the target on every update. It reports an immobilize status with the current
 * duration to the GUI on attach and each time UpdateBuffIfNecessary refreshes the debuff, so the
 * displayed timer follows any change of duration.
 */
using UnityEngine;
using FENNOVO;

public class DebuffImmobilize : DebuffBase {
	
	public DebuffImmobilize() {
		
		m_BuffType = BuffType.DebuffImmobilize;
	}
	
	public DebuffImmobilize(float duration) {
		SetDuration(duration);
		
		m_BuffType = BuffType.DebuffImmobilize;
	}

	public override void UpdateBuff(float deltaTime) {
        base.UpdateBuff(deltaTime);

		m_Target.ImmobilizeObject();
	}
	
	protected override void AttachAnimation ()
	{
		base.AttachAnimation ();
		
		GUIEventManager.OnObjEffectClbk (m_Target, EffectStatusInfo.EffectType.Immobilize, GetDuration());
	}
	
	public override void UpdateBuffIfNecessary (BuffBase spell)
	{
		base.UpdateBuffIfNecessary (spell);

		GUIEventManager.OnObjEffectClbk (m_Target, EffectStatusInfo.EffectType.Immobilize, GetDuration());
	}
}
