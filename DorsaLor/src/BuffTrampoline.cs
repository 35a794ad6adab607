/*
 * Jump-style fast movement whose constructor fixes c_g at 25 and the charge speed at 26.
 * LaunchTrampoline starts the charge between two points for an object. The jump-start and landing
 * effects appear only if the target's position is visible.
 */
using UnityEngine;

public class BuffTrampoline : BuffFastMovementJump {
	
	public BuffTrampoline(float duration) : base(duration) {
		
		c_g = 25;
		m_ChargeSpeed = 26;
		
	}

	/// <summary>
	/// Callers use this to start the jump, and it passes straight through to InitCharging.
	/// </summary>
	public void LaunchTrampoline(Vector3 firstPoint, Vector3 secondPoint, BaseObject obj)
	{
		InitCharging (firstPoint, secondPoint, obj);
	}

	protected override void AttachAnimation ()
	{
		base.AttachAnimation ();

		if (m_Target.m_MyGameManager.IsPointVisible(m_Target.GetLocalPosition()) == true)
		{
			PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.JumpStart, m_Target.m_Transform, m_Target.GetSkinForSpells());
		}
	}

	public override void StopCharging ()
	{
		base.StopCharging ();

		// The landing effect follows the base stop, and the visibility check uses the target's
		// position at the moment of stopping.
		if (m_Target.m_MyGameManager.IsPointVisible(m_Target.GetLocalPosition()) == true)
		{
			PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.Jump, m_Target.m_Transform, m_Target.GetSkinForSpells());
		}
	}
}
