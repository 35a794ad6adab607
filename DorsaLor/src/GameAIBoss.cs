/*
 * Drives a boss-type AI that alternates between a boss mode and an ordinary mob mode, each with
 * its own sensor object and state mapping. BehaviourSwitcher settings are packed into two
 * Vector4s: m_CurrBehaviour for the active mode and m_NextBehaviour for the other. About every
 * half second UpdateObject uses them to decide whether to flip modes, by HP window, minimum time
 * and a random chance. Setup and switching run only on the instance that the game manager makes
 * responsible for decisions. UpdateSpells folds the boss spell groups into the mob groups once,
 * and SwitchToDummy and SwitchToBoss pause and resume switching.
 */
using UnityEngine;
using System;

public class GameAIBoss : GameAIBase
{
    #region structures

    /// <summary>
    /// Boss-only spell groups; each SpellBoss also carries the prefab handed to SpellManager when
    /// UpdateSpells builds the spell.
    /// </summary>
    [Serializable]
    public class BossAbility : AbilityBase
    {
        [Serializable]
        public class SpellBoss : SpellBase {
            public GameObject m_Prefab;
        }

        [Serializable]
        public class GroupBoss : GroupBase { public SpellBoss[] m_BossSpells; }

        public GroupBoss[] m_BossGroups;
    }

    /// <summary>
    /// Inspector settings for the two modes: a minimum time in each, an HP percentage window (0 to
    /// 100) the HP must stay inside, and a chance of switching into each. isBoss is the starting
    /// mode, and ChangeBehaviour flips it in place.
    /// </summary>
    [Serializable]
    public struct BehaviourSwitcher
    {
        public bool isBoss;

        public float BossMinTime;
        public float MobMinTime;

        [Range(0, 100)]
        public float HPMinCondBoss;
        [Range(0, 100)]
        public float HPMinCondMob;
        [Range(0, 100)]
        public float HPMaxCondBoss;
        [Range(0, 100)]
        public float HPMaxCondMob;

        /// <summary>
        /// Compared in isChancePass against UnityEngine.Random.value, which lies in 0..1, so 0.25
        /// gives roughly a one-in-four chance per check and a value of 1 or more always passes.
        /// </summary>
        public float ChanceCondToBoss;
        public float ChanceCondToMob;

        public BehaviourSwitcher(float BossMinTime, float MobMinTime, float HPMinCondBoss, float HPMaxCondBoss, float HPMinCondMob, float HPMaxCondMob, float ChanceCondToBoss, float ChanceCondToMob, bool isBoss)
        {
            this.BossMinTime = BossMinTime;
            this.MobMinTime = MobMinTime;

            this.HPMinCondBoss = HPMinCondBoss;
            this.HPMaxCondBoss = HPMaxCondBoss;

            this.HPMinCondMob = HPMinCondMob;
            this.HPMaxCondMob = HPMaxCondMob;

            this.ChanceCondToBoss = ChanceCondToBoss;
            this.ChanceCondToMob = ChanceCondToMob;

            this.isBoss = isBoss;
        }

        /// <summary>
        /// Packs boss settings into the first vector and mob settings into the second, as x minimum
        /// time, y min HP percent, z max HP percent and w chance to enter that mode. Callers in mob
        /// mode pass the arguments swapped, so the first out argument always receives the active
        /// mode's settings.
        /// </summary>
        public void SetCurrBehaviour(out Vector4 CurrBehaviour, out Vector4 NextBehaviour)
        {
            CurrBehaviour.x = BossMinTime;
            CurrBehaviour.y = HPMinCondBoss;
            CurrBehaviour.z = HPMaxCondBoss;
            CurrBehaviour.w = ChanceCondToBoss;
            NextBehaviour.x = MobMinTime;
            NextBehaviour.y = HPMinCondMob;
            NextBehaviour.z = HPMaxCondMob;
            NextBehaviour.w = ChanceCondToMob;
        }
    }

    [Serializable]
    public struct Conditions
    {
        public float StableRadius;
        public float StablePeriod;

        public float FightRadius;
        public float FightPeriod;

        public bool AvoidObstacles;

        public Conditions(float StableRadius, float StablePeriod, float FightRadius, float FightPeriod, bool AvoidObstacles)
        {
            this.StableRadius = StableRadius;
            this.StablePeriod = StablePeriod;
            this.FightRadius = FightRadius;
            this.FightPeriod = FightPeriod;

            this.AvoidObstacles = AvoidObstacles;
        }
    }
    #endregion

    /// <summary>
    /// Assigned to MaxHitPoints in InitObject after base initialisation, replacing whatever the
    /// base set.
    /// </summary>
    public int m_DefaultHitPoints = 1000;

    /// <summary>
    /// Time accumulated since the last switch check; reset to 0 after every check.
    /// </summary>
    float m_PeriodToChangeBehaviour = 0f;
    /// <summary>
    /// Time spent in the current mode, advanced in whole check periods and compared with
    /// m_CurrBehaviour.x.
    /// </summary>
    float m_CurrBehaviourTime = 0f;
    /// <summary>
    /// Minimum interval in seconds between switch checks.
    /// </summary>
    float c_PeriodToChangeBehaviour = 0.5f;

    /// <summary>
    /// Active mode's settings (x time, y min HP %, z max HP %, w chance), filled by
    /// SetCurrBehaviour; m_NextBehaviour holds the other mode's.
    /// </summary>
    Vector4 m_CurrBehaviour = new Vector4();
    Vector4 m_NextBehaviour = new Vector4();

    public BehaviourSwitcher m_BehaviourSwitcher;

    /// <summary>
    /// Defaults in constructor order: stable radius 5, stable period 3, fight radius 3, fight
    /// period 2, obstacle avoidance off.
    /// </summary>
    public Conditions m_Conditions = new Conditions(5f, 3f, 3f, 2f, false);
    public BossAbility m_BossAbility;

    /// <summary>
    /// When false, UpdateObject skips mode switching; SwitchToDummy clears it and SwitchToBoss sets
    /// it.
    /// </summary>
    bool m_UpdateSwitcher = true;

    public delegate void EventCastRequest(Vector3 pos);
    event EventCastRequest m_OnCastRequestClbck;

    public void AddCastRequestListener(EventCastRequest ev) { m_OnCastRequestClbck += ev; }
    public void RemoveCastRequestListener(EventCastRequest ev) { m_OnCastRequestClbck -= ev; }
    /// <summary>
    /// Raises the cast request event; with no listeners it does nothing.
    /// </summary>
    void SendCastRequest(Vector3 pos) { if (m_OnCastRequestClbck != null) m_OnCastRequestClbck(pos); }

    /// <summary>
    /// After the base spells are built, each boss spell becomes a live spell with this AI as
    /// parent, the configured cooldown, and damage scaled by the group's m_DamageScale and
    /// truncated; for example, 40 damage at scale 1.5 becomes 60. Each boss group is then merged
    /// into the mob group with identical min HP, max HP and time conditions, or appended as a new
    /// mob group. m_BossAbility is nulled at the end so a later call does not build and merge the
    /// same spells again.
    /// </summary>
    public override void UpdateSpells()
    {
        base.UpdateSpells();

        if (m_BossAbility != null && m_BossAbility.m_BossGroups != null)
        {
            foreach (var spellGroup in m_BossAbility.m_BossGroups)
            {
                foreach (var spell in spellGroup.m_BossSpells)
                {
                    spell.m_Spell = SpellManager.GetSpell(spell.m_SpellType, spell.m_Prefab, spell.m_SpellLevel);
                    spell.m_Spell.m_Parent = this;
                    spell.m_Spell.c_CooldownSpell = spell.m_SpellCooldown;
                    spell.m_Spell.m_Damage = (int)(spell.m_Spell.m_Damage * spellGroup.m_DamageScale);

                    m_AvailableSpells.Add(spell.m_Spell);
                }

                bool isCopied = false;
                foreach (var mobGroup in m_MobAbility.m_MobGroups)
                {
                    if (spellGroup.m_MinHPCond == mobGroup.m_MinHPCond
                    && spellGroup.m_MaxHPCond == mobGroup.m_MaxHPCond
                    && spellGroup.m_TimeCond == mobGroup.m_TimeCond)
                    {
                        isCopied = true;
                        // Grows the matching group and copies the boss spells onto its tail: 2
                        // existing spells plus 3 boss spells gives length 5, with copying starting
                        // at index 5 - 3 = 2.
                        Array.Resize(ref mobGroup.m_Spells, mobGroup.m_Spells.Length + spellGroup.m_BossSpells.Length);
                        spellGroup.m_BossSpells.CopyTo(mobGroup.m_Spells, mobGroup.m_Spells.Length - spellGroup.m_BossSpells.Length);
                        break;
                    }
                }

                if (!isCopied)
                {
                    // No group has identical conditions, so the boss group becomes the new last
                    // mob group.
                    Array.Resize(ref m_MobAbility.m_MobGroups, m_MobAbility.m_MobGroups.Length + 1);
                    m_MobAbility.m_MobGroups[m_MobAbility.m_MobGroups.Length - 1] = new MobAbility.GroupMob(spellGroup);
                }
            }

            m_BossAbility = null;
        }
    }

    /// <summary>
    /// Only the decision-making instance builds the attack behaviour and sensors. The starting mode
    /// picks the state mapping and the sensor type. It also wires enemy and obstacle listeners and
    /// loads the Vector4s so that the active mode's settings land in m_CurrBehaviour.
    /// </summary>
    protected override void SetupAIComponents()
    {
        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            m_AttackBehavior = new AIBossAttack(this);

            if (m_BehaviourSwitcher.isBoss)
            {
                Debug.Log("> - isBoss");
                ChangeLocalState();

                m_SensorBehavior = null;
                m_SensorBehavior = new AIBossSensors(this, c_WhiskerNum, c_WhiskerLength);
                m_SensorBehavior.AddNewEnemyListener(MemoriseEnemy);
                m_SensorBehavior.AddNewObstacleListener(ObstacleDetected);

                m_BehaviourSwitcher.SetCurrBehaviour(out m_CurrBehaviour, out m_NextBehaviour);
            }
            else
            {
                Debug.Log("> - not isBoss");
                ChangeLocalState();

                m_SensorBehavior = null;
                m_SensorBehavior = new AISensors(this, c_WhiskerNum, c_WhiskerLength);
                m_SensorBehavior.AddNewEnemyListener(MemoriseEnemy);
                m_SensorBehavior.AddNewObstacleListener(ObstacleDetected);

                m_BehaviourSwitcher.SetCurrBehaviour(out m_NextBehaviour, out m_CurrBehaviour);
            }
        }
    }

    public override void KillObject(ushort killTime, bool dropItems)
    {
        base.KillObject(killTime, dropItems);
    }

    /// <summary>
    /// Returns false if base initialisation fails, leaving MaxHitPoints untouched; otherwise
    /// overrides it with m_DefaultHitPoints.
    /// </summary>
    public override bool InitObject()
    {
        if (!base.InitObject())
            return false;

        MaxHitPoints = m_DefaultHitPoints;

        return true;
    }

    protected override void ChangeState()
    {
        OnStateChanged();
    }

    /// <summary>
    /// The base update runs on every instance; mode switching runs only on the decision-making
    /// instance, only while alive and only while the switcher is enabled, tested in that order.
    /// </summary>
    public override void UpdateObject(float deltaTime)
    {
        base.UpdateObject(deltaTime);

        if (!m_MyGameManager.IsResponsibleForDecisions())
            return;

        if (IsDead())
            return;

        if (!m_UpdateSwitcher)
            return;

        UpdateBehaviourSwitch(deltaTime);
    }

    /// <summary>
    /// A check runs only once c_PeriodToChangeBehaviour has built up. With 0.2 s frames the sum
    /// goes 0, 0.2, 0.4, 0.6, so the fourth frame checks with 0.6 s accumulated, and that whole 0.6
    /// is what counts toward time in the mode.
    /// </summary>
    private void UpdateBehaviourSwitch(float deltaTime)
    {
        if (m_PeriodToChangeBehaviour < c_PeriodToChangeBehaviour)
        {
            m_PeriodToChangeBehaviour += deltaTime;
            return;
        }

        // Leaving the active mode's HP window forces a switch at once, with no time or chance
        // test.
        if (!isMinHPPass() || !isMaxHPPass()) //we are in new behaviour
            ChangeBehaviour();
        else
        {
            // Inside the window, time in the mode grows by the accumulated period until it reaches
            // x. With x = 5 and 0.6 s per check, nine checks raise it to 5.4 and the tenth tries a
            // switch.
            if (m_CurrBehaviourTime < m_CurrBehaviour.x)
                m_CurrBehaviourTime += m_PeriodToChangeBehaviour;
            else
            {
                // A voluntary switch needs the HP percentage inside the other mode's window and a
                // passing chance roll; the mode timer restarts whether or not the switch happens.
                if (isMinHPPass(false) && isMaxHPPass(false) && isChancePass())
                    ChangeBehaviour();

                m_CurrBehaviourTime = 0f;
            }
        }

        m_PeriodToChangeBehaviour = 0f;
    }

    /// <summary>
    /// Maps m_State to a state that suits the mode in isBoss. Boss mode sends Stable, Fortify,
    /// Avoid and Active to Wait. Mob mode sends Stable to Fortify, sends Avoid or Wait to Active
    /// with a target and to Fortify without one, and leaves Active as is. Unlisted states stay
    /// unchanged.
    /// </summary>
    void ChangeLocalState()
    {
        if (m_BehaviourSwitcher.isBoss)
        {
            switch (m_State)
            {
                case MobState.Stable:
                case MobState.Fortify:
                case MobState.Avoid:
                case MobState.Active:
                    m_State = MobState.Wait;
                    break;
            }
        }
        else
        {
            switch (m_State)
            {
                case MobState.Stable:
                    m_State = MobState.Fortify;
                    break;
                case MobState.Active:
                    break;
                case MobState.Avoid:
                    if (m_Target != null)
                        m_State = MobState.Active;
                    else
                        m_State = MobState.Fortify;
                    break;
                case MobState.Wait:
                    if (m_Target != null)
                        m_State = MobState.Active;
                    else
                        m_State = MobState.Fortify;
                    break;
            }
        }
    }

    /// <summary>
    /// Flips the mode unless change is false, in which case it reapplies the current mode. The old
    /// sensors drop their subscriptions before being replaced so they stop feeding MemoriseEnemy
    /// and ObstacleDetected. New sensors of the mode's type are then wired up and the Vector4s
    /// reloaded with the active mode first.
    /// </summary>
    void ChangeBehaviour(bool change = true)
    {
        if (change)
            m_BehaviourSwitcher.isBoss = !m_BehaviourSwitcher.isBoss;

        ChangeLocalState();

        if (m_SensorBehavior != null)
            m_SensorBehavior.RemoveSubscriptions();

        if (m_BehaviourSwitcher.isBoss)
        {
            m_SensorBehavior = new AIBossSensors(this, c_WhiskerNum, c_WhiskerLength);
            m_SensorBehavior.AddNewEnemyListener(MemoriseEnemy);
            m_SensorBehavior.AddNewObstacleListener(ObstacleDetected);

            m_BehaviourSwitcher.SetCurrBehaviour(out m_CurrBehaviour, out m_NextBehaviour);
        }
        else
        {
            m_SensorBehavior = new AISensors(this, c_WhiskerNum, c_WhiskerLength);
            m_SensorBehavior.AddNewEnemyListener(MemoriseEnemy);
            m_SensorBehavior.AddNewObstacleListener(ObstacleDetected);

            m_BehaviourSwitcher.SetCurrBehaviour(out m_NextBehaviour, out m_CurrBehaviour);
        }
    }

    /// <summary>
    /// HP percentage is GetHPProgress times 100, truncated, so progress 0.734 counts as 73. isCurr
    /// selects the active mode's lower bound y, otherwise the other mode's; the bound is inclusive.
    /// </summary>
    bool isMinHPPass(bool isCurr = true)
    {
        int hp = (int)(GetHPProgress() * 100);
        if (isCurr)
        {
            if (hp >= m_CurrBehaviour.y)
                return true;
        }
        else
        {
            if (hp >= m_NextBehaviour.y)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Same truncated percentage checked against the upper bound z, inclusive; a window of 30 to 80
    /// passes 73 in both tests.
    /// </summary>
    bool isMaxHPPass(bool isCurr = true)
    {
        int hp = (int)(GetHPProgress() * 100);
        if (isCurr)
        {
            if (hp <= m_CurrBehaviour.z)
                return true;
        }
        else
        {
            if (hp <= m_NextBehaviour.z)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Rolls against the other mode's w, the chance to switch into it.
    /// </summary>
    bool isChancePass()
    {
        if (UnityEngine.Random.value <= m_NextBehaviour.w)
            return true;

        return false;
    }

    public override bool IsInBossState()
    {
        return m_BehaviourSwitcher.isBoss;
    }

    public void SendToPoint(Vector3 point)
    {
        if (m_UpdateSwitcher)
            return;
    }

    /// <summary>
    /// Stops mode switching and drops the attack behaviour after removing its subscriptions; the
    /// null check allows repeated calls.
    /// </summary>
    public void SwitchToDummy()
    {
        m_UpdateSwitcher = false;
        m_MobState = MobState.Stable;

        if (m_AttackBehavior != null)
            m_AttackBehavior.RemoveSubscriptions();
        m_AttackBehavior = null;
    }

    /// <summary>
    /// Re-enables switching and rebuilds the attack behaviour only when it is missing and this is
    /// the decision-making instance. ChangeBehaviour(false) then reapplies the current mode without
    /// flipping it, which recreates the sensors.
    /// </summary>
    public void SwitchToBoss()
    {
        m_UpdateSwitcher = true;
        if (m_AttackBehavior == null && m_MyGameManager.IsResponsibleForDecisions())
            m_AttackBehavior = new AIBossAttack(this);
        ChangeBehaviour(false);
    }
}
