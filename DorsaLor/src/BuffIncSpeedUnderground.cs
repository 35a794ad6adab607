/*
 * Underground travel: a speed boost with immunity that also keeps the target silenced every frame.
 * On add, the side responsible for decisions drops the target from everyone's targets; the buff
 * also strips negative debuffs and adds immunity. Visually it plays an earth-in effect, parents an
 * earth-heap prefab to the target and hides the target's effects. The heap's animator speed and
 * looping sound volume follow the mob's animation speed. Detach plays the earth-out effect,
 * releases the heap, shows effects again and ends the underground-walk animation on a mage parent.
 * Enemies cannot dispel it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffIncSpeedUnderground : BuffIncSpeedWithImmune
{
    private AudioSource m_Source;
    private GameObject m_EarthHeap;
    private Animator m_Animator;
    private MobAnimation m_MobAnimation;

    public BuffIncSpeedUnderground(float duration, float incSpeedVal)
        : base(duration, incSpeedVal)
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);
        m_Target.SilenceObject();

        UpdateAnimationSpeed();
    }

    private void UpdateAnimationSpeed()
    {
        // The heap check skips updates when no heap is attached, before attach and after detach.
        if (m_EarthHeap != null && m_Animator.isActiveAndEnabled)
        {
            // Both follow the mob's animation speed, e.g. 0.5 gives a half-speed heap animation
            // and half volume.
            m_Animator.SetFloat(MobAnimation.Animation_Speed, m_MobAnimation.GetSpeed());
            if (m_Source != null)
            {
                m_Source.volume = m_MobAnimation.GetSpeed();
            }
        }
    }

    protected override void AttachAnimation()
    {
        GameObject mageUndergroundWalkPrefab = GetAppropriatePrefab(
            PrefabSpellsCommon.EarthUndergroundWalkEffectIn,
            PrefabSpellsCommon.EarthUndergroundWalkEffectInEnemy);

        Transform earthWalk = mageUndergroundWalkPrefab.transform;
        earthWalk.localPosition = m_Target.GetLocalPosition();
        // The one-shot effect is placed at the target and turned to match its up vector.
        earthWalk.up = m_Target.m_Transform.up;

        m_EarthHeap = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Mage_Underground, m_Parent.GetSkinForSpells(), true);

        Transform heapTransform = m_EarthHeap.transform;
        heapTransform.parent = m_Target.m_Transform;
        heapTransform.localPosition = Vector3.zero;
        heapTransform.localRotation = Quaternion.identity;

        m_Animator = m_EarthHeap.GetComponentInChildren<Animator>();

        m_MobAnimation = (m_Target as GameMobBase).m_MobAnimation;

        UpdateAnimationSpeed();

        AudioSource[] sources = m_EarthHeap.GetComponents<AudioSource>();
        for (int index = 0; index < sources.Length; index++)
        {
            // Only the first looping audio source is kept to have its volume follow speed; other
            // sources are left alone.
            if (sources[index].loop)
            {
                m_Source = sources[index];
                break;
            }
        }

        m_Target.HideEffects();
    }

    protected override void DetachAnimation()
    {
        GameObject mageUndergroundWalkPrefab = GetAppropriatePrefab(
            PrefabSpellsCommon.EarthUndergroundWalkEffectOut,
            PrefabSpellsCommon.EarthUndergroundWalkEffectOutEnemy);

        Transform earthWalk = mageUndergroundWalkPrefab.transform;
        // Unlike the entry effect, the exit effect is set to follow the target.
        LocalTransformFollower follower = mageUndergroundWalkPrefab.GetComponent<LocalTransformFollower>();
        follower.SetParent(m_Target.m_Transform);
        earthWalk.localPosition = m_Target.GetLocalPosition();
        earthWalk.up = m_Target.m_Transform.up;

        if (m_EarthHeap != null)
        {
            PrefabsBuffer.LetPrefabGo(m_EarthHeap);
            m_EarthHeap = null;
        }

        m_Target.ShowEffects();

        GameMobBase parent = m_Parent as GameMobBase;
        if (parent != null)
        {
            MageAnimation animation = parent.m_MobAnimation as MageAnimation;
            if (animation != null)
            {
                animation.StopUndergroundWalk();
            }
        }
    }

    public override void AddBuff(List<BuffBase> buffList)
    {
        base.AddBuff(buffList);

        GameManager manager = GetGameManager();
        if (manager.IsResponsibleForDecisions())
        {
            manager.RemoveObjectFromAllTargets(m_Target);
        }
        // Negative debuffs are removed before immunity is added.
        m_Target.RemoveAllNegativeDeBuffs();

        m_Target.AddImmune();

        m_Target.SilenceObject(this);
    }

    public override void RemoveBuff(List<BuffBase> buffList)
    {
        base.RemoveBuff(buffList);

        m_Target.RemoveImmune();
    }

    public override bool CanBeDispelledFromEnemy()
    {
        return false;
    }
}
