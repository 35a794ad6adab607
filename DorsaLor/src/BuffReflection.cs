/*
 * Gives the target reflection for a set duration by reapplying it on every update. It shows a
 * friend or enemy variant of the reflection effect, and detach returns that effect to the prefab
 * pool.
 */
using UnityEngine;

public class BuffReflection : BuffBase {
	
	public BuffReflection(float duration) {
		SetDuration(duration);
	}
	
	public override void UpdateBuff (float deltaTime)
	{
		base.UpdateBuff (deltaTime);

		m_Target.AddReflectionAbility();
	}

	protected override void AttachAnimation ()
	{
		base.AttachAnimation ();

		m_Effect = InstantiatedPrefabAtParent(PrefabSpellsCommon.Warrior_Reflection, PrefabSpellsCommon.Warrior_ReflectionEnemy);
	}

	protected override void DetachAnimation ()
	{
		base.DetachAnimation ();
		
		if (m_Effect != null)
		{
			PrefabsBuffer.LetPrefabGo (m_Effect);
			m_Effect = null;
		}
	}
}
