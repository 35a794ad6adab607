/*
 * Fast-movement buff that attaches a somersault effect to the target while active. On detach, the
 * effect is unregistered from the target and released to the pool.
 */
using UnityEngine;

public class BuffSomersault : BuffFastMovement {

	private GameObject obj;

	public BuffSomersault(float duration) : base(duration) {
		
	}

	protected override void AttachAnimation() {
		// The effect uses the parent's spell skin, so nothing is attached without a parent. The
		// base attach is not called.
		if (m_Parent != null) {
			obj = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Somersault, m_Target.m_Transform, m_Parent.GetSkinForSpells());
			obj.transform.parent = m_Target.m_Transform;
			m_Target.NewObjectWasAttached (obj);
		}
	}
	
	protected override void DetachAnimation() {

		base.DetachAnimation ();

		if (obj != null)
		{
			m_Target.RemoveAttachedObject (obj);
			
			PrefabsBuffer.LetPrefabGo (obj);
		}
	}
}
