/*
 * Speed buff that adds a slash trail and, when visible, a sprint effect. An enemy wet debuff cuts
 * it short instead of being applied.
 */
using UnityEngine;

public class BuffIncSpeedFireBoost : BuffIncSpeed, IInterfereWet
{
    private GameObject m_Slash;
    private GameObject m_Sprint;

    public BuffIncSpeedFireBoost(float duration, float incSpeedVal)
        : base(duration, incSpeedVal)
    {

    }

    override protected void AttachAnimation()
    {
        // GetAppropriatePrefab chooses between the plain and the Enemy variant of each effect.
        m_Slash = GetAppropriatePrefab(PrefabSpellsCommon.BoostSlash, PrefabSpellsCommon.BoostSlashEnemy);
        // Without a slash there is no sprint either, since the method returns here.
        if (m_Slash == null)
            return;
        SlashTrail slashTrail = m_Slash.GetComponent<SlashTrail>();
        if (slashTrail != null)
        {
            slashTrail.SetParentTransform(m_Parent.m_Transform);
        }
        m_Target.NewObjectWasAttached(m_Slash);

        // The sprint effect is spawned only when the parent's position is visible to the game
        // manager.
        if (!GetGameManager().IsPointVisible(m_Parent.GetLocalPosition()))
            return;

        m_Sprint = GetAppropriatePrefab(PrefabSpellsCommon.BoostSprint, PrefabSpellsCommon.BoostSprintEnemy, m_Parent.m_Transform);
        if (m_Sprint != null)
        {
            m_Sprint.transform.parent = m_Parent.m_Transform;
            m_Target.NewObjectWasAttached(m_Sprint);
        }
    }

    /// <summary>
    /// Each effect that was created is unregistered from the target and returned to the prefab
    /// buffer.
    /// </summary>
    override protected void DetachAnimation()
    {
        base.DetachAnimation();

        if (m_Slash != null)
        {
            m_Target.RemoveAttachedObject(m_Slash);
            PrefabsBuffer.LetPrefabGo(m_Slash);
        }

        if (m_Sprint != null)
        {
            m_Target.RemoveAttachedObject(m_Sprint);
            PrefabsBuffer.LetPrefabGo(m_Sprint);
        }
    }

    /// <summary>
    /// A wet debuff from a non-friend takes 2 seconds off this buff and is not applied. A friendly
    /// one is left to the normal rules.
    /// </summary>
    public BuffInterfereResult BuffInterfere(bool friend, DebuffWet debuff)
    {
        if (!friend)
        {
            DecreaseDuration(2.0f);
            return BuffInterfereResult.DontApply;
        }

        return BuffInterfereResult.None;
    }
}
