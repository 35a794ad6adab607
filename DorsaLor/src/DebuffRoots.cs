/*
 * Immobilize that grows roots at the target and triggers their appear animation. On detach, the
 * roots stay where they are, play their disappear animation and destroy themselves after a timer.
 * The base attach is not called.
 */
using UnityEngine;

public class DebuffRoots : DebuffImmobilize {
	
	private GameObject m_Roots;
	private Animator m_Animator;

	public DebuffRoots(float duration) : base(duration) {
	}

	protected override void AttachAnimation() {
		
		m_Roots = InstantiatedPrefabAtParent(PrefabSpellsCommon.Druid_Roots, m_Target.m_Transform);

		// The roots may fail to instantiate, in which case nothing is registered on the target and
		// the animator is left unset.
		if (m_Roots != null)
		{
			m_Target.NewObjectWasAttached (m_Roots);
			
			m_Animator = m_Roots.GetComponentInChildren<Animator>();
			m_Animator.SetTrigger(MobAnimation.Animation_Appear);
		}
	}
	
	protected override void DetachAnimation() {

		base.DetachAnimation ();

		if (m_Roots != null)
		{
			// Unparenting leaves the roots in place when the target moves, and the destruction
			// timer is started with 2 while the disappear animation plays.
			m_Roots.transform.parent = null;
			ObjDestructionWithStart script = m_Roots.GetComponent<ObjDestructionWithStart>();
			script.StartCalculation(2);
			
			m_Target.RemoveAttachedObject (m_Roots);
			
			m_Animator.SetTrigger(MobAnimation.Animation_Disappear);
			
			m_Roots = null;
		}
	}
}
