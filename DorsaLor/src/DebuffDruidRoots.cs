/*
 * Immobilizing damage debuff. Each update re-applies immobilize. Attaching reports the effect and
 * its duration to the GUI and spawns a roots prefab on the target with an appear trigger.
 * Detaching unparents the roots, starts their timed destruction, unregisters them from the target
 * and triggers the disappear animation.
 */
using UnityEngine;
using FENNOVO;

public class DebuffDruidRoots : DebuffTakeDamage
{
    
    GameObject m_Roots;
    Animator m_Animator;
    public DebuffDruidRoots(float duration, int damadge)
    {
        SetDuration(duration);
        m_BuffType = BuffType.DebuffImmobilize;
        m_Damage = damadge;
    }

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);
        m_Target.ImmobilizeObject();
    }

    protected override void AttachAnimation()
    {
        base.AttachAnimation();

        // The GUI gets the duration as it stands when the animation attaches.
        GUIEventManager.OnObjEffectClbk(m_Target, EffectStatusInfo.EffectType.Immobilize, GetDuration());

        m_Roots = InstantiatedPrefabAtParent(PrefabSpellsCommon.Druid_Roots, m_Target.m_Transform);

        if (m_Roots != null)
        {
            m_Target.NewObjectWasAttached(m_Roots);

            m_Animator = m_Roots.GetComponentInChildren<Animator>();
            m_Animator.SetTrigger(MobAnimation.Animation_Appear);
        }
        
    }

    protected override void DetachAnimation()
    {
        base.DetachAnimation();
        
        if (m_Roots != null)
        {
            m_Roots.transform.parent = null;

            ObjDestructionWithStart destruction = m_Roots.GetComponent<ObjDestructionWithStart>();
            destruction.StartCalculation(2);

            m_Target.RemoveAttachedObject(m_Roots);

            m_Animator.SetTrigger(MobAnimation.Animation_Disappear);
            m_Roots = null;
        }
    }

    public override void UpdateBuffIfNecessary(BuffBase spell)
    {
        base.UpdateBuffIfNecessary(spell);
        
        // Sent again after the base refresh, so the GUI shows the updated duration.
        GUIEventManager.OnObjEffectClbk(m_Target, EffectStatusInfo.EffectType.Immobilize, GetDuration());
    }
}
