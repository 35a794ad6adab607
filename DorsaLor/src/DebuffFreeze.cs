/*
 * Immobilize that encases the target in a freeze effect, using the parent's spell skin. On detach,
 * the effect is removed and an explosion effect is spawned. The base attach is not called.
 */
using UnityEngine;

public class DebuffFreeze : DebuffImmobilize {
	
	private GameObject m_GameObj;
	 
	public DebuffFreeze(float duration) : base(duration) {
	}
	
	public DebuffFreeze() {
	}
	
	protected override void AttachAnimation() {
		
		m_GameObj = PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.Freeze, m_Target.m_Transform, m_Parent.GetSkinForSpells());
		m_GameObj.transform.parent = m_Target.m_Transform;
		
		m_Target.NewObjectWasAttached (m_GameObj);
	}
	
	protected override void DetachAnimation() {

		base.DetachAnimation ();

		if (m_GameObj != null)
		{
			m_Target.RemoveAttachedObject (m_GameObj);
			
			PrefabsBuffer.LetPrefabGo (m_GameObj);
			
			// Clearing the field means a second detach does nothing, and the explosion plays only
			// when a freeze effect was actually removed.
			m_GameObj = null;
			
			PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.FreezeExpl, m_Target.m_Transform, m_Parent.GetSkinForSpells());
		}
	}
}
