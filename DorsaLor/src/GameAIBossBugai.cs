/*
 * Adds a healing phase to the switching boss as a small state machine run on the decision-making
 * instance. It moves from None to Fighting at once, and to WalkingToHeal when HP falls to a
 * fraction of the maximum while a statue still stands. It reaches Healing on arriving at its
 * initial position and returns to Fighting when HP is full or every statue is dead. One shared
 * immunity buff sits on the live statues while fighting and on the boss while healing, and a
 * network message can also set the state.
 */
using UnityEngine;

public class GameAIBossBugai : GameAIBoss
{
    enum BugaiState
    {
        None,
        Fighting,
        WalkingToHeal,
        Healing
    }

    enum UnnyMessagesBugai
    {
        /// <summary>
        /// Command id handled in ApplyMessage after the base class has processed the message.
        /// </summary>
        ChangeState = 60,
    }
    
    public HealStatue[] m_Statues;

    /// <summary>
    /// Fraction of MaxHitPoints at or below which Fighting turns to WalkingToHeal: with 1000 max HP
    /// and 0.6, at 600 HP or less.
    /// </summary>
    public float m_HPToHeal = 0.6f; // 60%
    /// <summary>
    /// Fraction of max HP used once in InitObject for the heal spell amount: 1000 max HP gives
    /// (int)(1000 * 0.05) = 50.
    /// </summary>
    public float m_HealPerSecond = 0.05f; // 5% 

    Vector3 m_HealingPoint;

    BuffImmune m_ImmuneBuff;
    BuffBase m_ImmuneBuffInstance;

    SpellHealTarget m_HealSpell;

    BugaiState m_BugaiState;

    /// <summary>
    /// Sets the state and runs its entry actions; None has none. WalkingToHeal first stops mode
    /// switching and the attack behaviour through SwitchToDummy.
    /// </summary>
    void ChangeState(BugaiState state)
    {
        m_BugaiState = state;

        switch (m_BugaiState)
        {
            case BugaiState.Fighting:
                PutImmuneOnStatues();
                break;

            case BugaiState.Healing:
                PutImmuneOnBoss();
                break;

            case BugaiState.WalkingToHeal:
                SwitchToDummy();
                SendToPoint(m_HealingPoint);
                break;
        }
    }

    /// <summary>
    /// True as soon as one statue is alive; an empty array gives false.
    /// </summary>
    bool AreAnyStatuesLeft()
    {
        foreach (var obj in m_Statues)
        {
            if (!obj.IsDead())
                return true;
        }

        return false;
    }

    /// <summary>
    /// Shields every live statue with the shared buff and removes the boss's own copy, if any, so
    /// only one side is immune.
    /// </summary>
    void PutImmuneOnStatues()
    {
        foreach (var obj in m_Statues)
        {
            if (!obj.IsDead())
                obj.AddImmuneBuff(m_ImmuneBuff);
        }

        if (m_ImmuneBuffInstance != null)
        {
            RemoveBuff(m_ImmuneBuffInstance);
            m_ImmuneBuffInstance = null;
        }
    }

    /// <summary>
    /// Lifts the live statues' immunity, which also aims their beams at this boss, then makes the
    /// boss immune and keeps the instance so Fighting can remove it.
    /// </summary>
    void PutImmuneOnBoss()
    {
        foreach (var obj in m_Statues)
        {
            if (!obj.IsDead())
                obj.RemoveImmuneBuff(this);
        }

        m_ImmuneBuffInstance = AddBuff(m_ImmuneBuff);
    }

    bool CanHeal()
    {
        foreach (var obj in m_Statues)
        {
            if (!obj.IsDead())
                return true;
        }

        return false;
    }

    public override void UpdateObject(float deltaTime)
    {
        base.UpdateObject(deltaTime);

        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            switch (m_BugaiState)
            {
                case BugaiState.None:

                    ChangeState(BugaiState.Fighting);
                    break;

                case BugaiState.Fighting:

                    // The threshold comparison is inclusive, so reaching exactly MaxHitPoints *
                    // m_HPToHeal starts the walk.
                    if (MaxHitPoints * m_HPToHeal >= HitPoints && CanHeal())
                        ChangeState(BugaiState.WalkingToHeal);

                    break;

                case BugaiState.WalkingToHeal:

                    // Arrival means under 1 unit on the ground plane, squared distance < 1. The
                    // vertical offset is ignored, because m_HealingPoint.y is 0.
                    var offset = m_HealingPoint - m_Transform.position;
                    offset.y = 0;
                    if (offset.sqrMagnitude < 1)
                        ChangeState(BugaiState.Healing);
                    break;

                case BugaiState.Healing:

                    // Healing ends on full HP or when no statue remains; SwitchToBoss then
                    // re-enables mode switching and restores the attack behaviour.
                    if (MaxHitPoints == HitPoints || !AreAnyStatuesLeft())
                    {
                        ChangeState(BugaiState.Fighting);
                        SwitchToBoss();
                    }
                    else
                    {
                        // When the heal spell is ready it is marked used at the current server
                        // time; otherwise it is advanced by the frame time.
                        if (m_HealSpell.IsSpellReady())
                            m_HealSpell.SetSpellUsedTime(UnnyNet.m_ServerTime);
                        else
                            m_HealSpell.UpdateSpell(deltaTime);
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Records the healing point as the initial position with y set to 0. It creates the immunity
    /// buff with an unbounded duration and builds the heal spell from MaxHitPoints as it stands
    /// after base initialisation.
    /// </summary>
    public override bool InitObject()
    {
        if (!base.InitObject())
            return false;

        m_HealingPoint = m_Transform.position;
        m_HealingPoint.y = 0;

        m_ImmuneBuff = new BuffImmune();
        m_ImmuneBuff.SetDuration(float.MaxValue);
        m_ImmuneBuff.m_Parent = this;

        m_HealSpell = new SpellHealTarget((int)(MaxHitPoints * m_HealPerSecond), 1, 0);
        m_HealSpell.m_Parent = this;
        return true;
    }

    /// <summary>
    /// Writes each statue's scene instance id into the objects array at the same index.
    /// </summary>
    public override SimpleJSONExt.JSONClass SaveToSceneLoader()
    {
        var node = base.SaveToSceneLoader();

        var statues = node["objects"].AsArray;
        for (int i = 0; i < m_Statues.Length; ++i)
            statues[i].AsInt = SceneLoader.GetInstanceId(m_Statues[i]);

        return node;
    }

    /// <summary>
    /// Rebuilds m_Statues with one slot per saved id; an id the loader cannot resolve is logged and
    /// its slot stays null.
    /// </summary>
    public override void LoadFromSceneLoader(SimpleJSONExt.JSONClass node, SceneLoader loader)
    {
        base.LoadFromSceneLoader(node, loader);

        if (node.ContainsKey("objects"))
        {
            var statues = node["objects"].AsArray;

            m_Statues = new HealStatue[statues.Count];
            for (int i = 0; i < statues.Count; ++i)
            {
                var obj = loader.GetGameObjectById(statues[i].AsInt);
                if (obj != null)
                    m_Statues[i] = obj.GetComponent<HealStatue>();
                else
                    Debug.LogError("Object wasn't found " + statues[i].AsInt);
            }
        }
    }

    /// <summary>
    /// Only a ChangeState message with a data size of 1 and a boxed byte argument is applied;
    /// anything else is logged as an error.
    /// </summary>
    public override void ApplyMessage(byte cmdId, UnnyNet.MessageInfo info, object[] arg)
    {
        base.ApplyMessage(cmdId, info, arg);

        switch((UnnyMessagesBugai)cmdId)
        {
            case UnnyMessagesBugai.ChangeState:

                if (info.m_DataSize == 1 && arg[0] is byte)
                    ChangeState((BugaiState)((byte)arg[0]));
                else
                    Debug.LogError("Wrong parameters in " + (BaseObject.UnnyMessages)cmdId);

                break;
        }
    }
}
