/*
 * Mass version of crystallization with its own ice and vapour prefabs on the target. On removal it
 * plays the vapour again, triggers the ice's disappear animation and hands the ice object to its
 * ObjDestructionWithStart component.
 */
using UnityEngine;

public class BuffMassCrystalization : BuffCrystalization
{
    private Animator m_Animator;

    public BuffMassCrystalization(float duration) : base(duration){}

    protected override void MakeIceForBody()
    {
        m_GameObj = GetInstantiatedPrefab(PrefabSpellsCommon.MassCrystallizationIce, m_Target.m_Transform);
        m_Animator = m_GameObj.GetComponentInChildren<Animator>();
        GetInstantiatedPrefab(PrefabSpellsCommon.MassCrystallizationVape, m_Target.m_Transform);
    }

    protected override void RemoveIceFromBody()
    {
        GetInstantiatedPrefab(PrefabSpellsCommon.MassCrystallizationVape, m_Target.m_Transform);
        m_Animator.SetTrigger(MobAnimation.Animation_Disappear);
        ObjDestructionWithStart disappear = m_GameObj.GetComponent<ObjDestructionWithStart>();
        // The ice object is not released here; its ObjDestructionWithStart component is started
        // instead.
        disappear.StartCalculation(1);
    }
}
