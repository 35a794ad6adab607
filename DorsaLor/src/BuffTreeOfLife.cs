/*
 * Damage-reduction buff that encases its target in a tree. Every update re-applies immobilize and
 * silence. Attaching spawns the tree prefab on the target and hides the mob's renderer. Detaching
 * shows the renderer again and lets the tree play its disappear animation before its timed
 * destruction.
 */
using UnityEngine;

public class BuffTreeOfLife : BuffDecDamage
{

    GameObject m_Roots;
    Animator m_Animator;

    Renderer m_Renderer;

    public BuffTreeOfLife(float duration, float damageDecrease) : base(duration, damageDecrease)
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);

        m_Target.ImmobilizeObject();
        m_Target.SilenceObject();
    }

    protected override void AttachAnimation()
    {
        base.AttachAnimation();

        m_Roots = InstantiatedPrefabAtParent(PrefabSpellsCommon.Druid_TreeOfLife, m_Target.m_Transform);

        if (m_Roots != null)
        {
            m_Target.NewObjectWasAttached(m_Roots);

            m_Animator = m_Roots.GetComponentInChildren<Animator>();
            m_Animator.SetTrigger(MobAnimation.Animation_Appear);
        }

        // The cast assumes the target is a mob. The renderer on its animation object stays hidden
        // while the tree stands in for the model.
        m_Renderer = (m_Target as GameMobBase).m_MobAnimation.GetComponent<Renderer>();
        m_Renderer.enabled = false;
    }

    protected override void DetachAnimation()
    {
        base.DetachAnimation();

        m_Renderer.enabled = true;
        m_Renderer = null;

        if (m_Roots != null)
        {
            // Unparented first, so the tree stays in place while its disappear animation and
            // destruction timer run.
            m_Roots.transform.parent = null;

            ObjDestructionWithStart destruction = m_Roots.GetComponent<ObjDestructionWithStart>();
            destruction.StartCalculation(2);

            m_Target.RemoveAttachedObject(m_Roots);

            m_Animator.SetTrigger(MobAnimation.Animation_Disappear);
            m_Roots = null;
        }
    }
}
