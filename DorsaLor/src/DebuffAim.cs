/*
 * Debuff that attaches an aim marker to the target, using the parent's spell skin. On detach, the
 * marker is unregistered from the target and returned to the pool.
 */
using UnityEngine;

public class DebuffAim : DebuffBase {


	private GameObject obj;

	public DebuffAim(float duration) {
		SetDuration(duration);
	}

	protected override void AttachAnimation() {

		base.AttachAnimation ();

		// The marker needs the parent's spell skin, so nothing is attached without a parent.
		if (m_Parent != null) {
			
			obj = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ShurikenAim, m_Target.m_Transform, m_Parent.GetSkinForSpells());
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
