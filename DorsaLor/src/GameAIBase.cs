/*
 * Runs a non-player mob's targeting, state and network sync, and exposes its world to an AI brain
 * through the IBot accessors. On the instance where IsResponsibleForDecisions is true, Start
 * builds a Brain child object and InitObject builds sensors and an attack behaviour. UpdateObject
 * then steers by the brain's move target and runs whiskers and attacks while the mob can move.
 * Sensors report enemies to MemoriseEnemy, which scores aggro and picks m_Target through SetTarget
 * and AggroHasChanged. Each change of m_MobGlobalState fires local listeners and is broadcast as a
 * one-byte SyncGlobalState RPC that ApplyMessage applies on receivers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DorsaLor.Mobs.Welrora.Messages;
using DorsaLor.Mobs.Welrora.Sensor;
using Object = UnityEngine.Object;

/// <summary>
/// Listener lists are private events reached only through the Add/Remove methods, except
/// m_OnTargetForgetClbck, which is public.
/// </summary>
public class GameAIBase : GameMobBase, IBot
{
    private event EventTargetDetected m_OnTargetDetectedClbck;

    public void AddTargetDetectedListener(EventTargetDetected ev)
    {
        m_OnTargetDetectedClbck += ev;
    }

    public void RemoveTargetDetectedListener(EventTargetDetected ev)
    {
        m_OnTargetDetectedClbck -= ev;
    }

    public delegate void EventTargetDetected(BaseObject obj);

    /// <summary>
    /// Raised by AggroHasChanged and SetTarget with the enemy object, also when the current target
    /// did not change.
    /// </summary>
    private void OnTargetDetect(BaseObject obj)
    {
        if (m_OnTargetDetectedClbck != null)
        {
            m_OnTargetDetectedClbck(obj);
        }
    }

    private event EventObstacleDetected m_OnObstacleDetectedClbck;

    public void AddObstacleDetectedListener(EventObstacleDetected ev)
    {
        m_OnObstacleDetectedClbck += ev;
    }

    public void RemoveObstacleDetectedListener(EventObstacleDetected ev)
    {
        m_OnObstacleDetectedClbck -= ev;
    }

    public delegate void EventObstacleDetected(RaycastHit hit, int index);

    public event EventOnTargetForget m_OnTargetForgetClbck;

    public void AddTargetForgetListener(EventOnTargetForget ev)
    {
        m_OnTargetForgetClbck += ev;
    }

    public void RemoveTargetForgetListener(EventOnTargetForget ev)
    {
        m_OnTargetForgetClbck -= ev;
    }

    public delegate void EventOnTargetForget();

    protected void OnTargetForget()
    {
        if (m_OnTargetForgetClbck != null)
        {
            m_OnTargetForgetClbck();
        }
    }

    private event EventOnStateChanged m_OnStateChangedClbck;

    public delegate void EventOnStateChanged(MobState newState);

    /// <summary>
    /// Passes the new m_State value, so listeners see the state that was just assigned.
    /// </summary>
    protected void OnStateChanged()
    {
        if (m_OnStateChangedClbck != null)
        {
            m_OnStateChangedClbck(m_State);
        }
    }

    private event EventOnGlobalStateChanged m_OnGlobalStateChangedClbck;

    public void AddGlobalStateListener(EventOnGlobalStateChanged ev)
    {
        m_OnGlobalStateChangedClbck += ev;
    }

    public delegate void EventOnGlobalStateChanged(MobGlobalState newState);

    /// <summary>
    /// Local listeners run first. Then the decision-making instance broadcasts the state as a
    /// single byte, which ApplyMessage on other instances checks for exactly one byte of data.
    /// </summary>
    protected virtual void OnGlobalStateChanged()
    {
        if (m_OnGlobalStateChangedClbck != null)
        {
            m_OnGlobalStateChangedClbck(m_MobGlobalState);
        }

        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            m_MyGameManager.SendRPCToAllConnection((UnnyNetView)this, (byte)UnnyMessages.SyncGlobalState,
                (byte)m_MobGlobalState);
        }
    }


    public void RemoveGlobalStateListener(EventOnGlobalStateChanged ev)
    {
        m_OnGlobalStateChangedClbck -= ev;
    }


    /// <summary>
    /// m_Point and m_Distanse are hidden from the inspector, so they are only set from code.
    /// </summary>
    public int m_HousingSpace = 1;
    public Vector2 m_GroupPosition;
    public int m_Road;
    [HideInInspector] public int m_Point;
    [HideInInspector] public float m_Distanse;

    public enum TemperBehaviour
    {
        Aggresive,
        Defensive,
        Panic
    }

    public enum MobState
    {
        Stable,
        Fortify,
        Avoid,
        Active,
        Wait
    }

    public enum MobGlobalState
    {
        Idle,
        Fighting,
        Won,
        Dead
    }

    protected AISensors m_SensorBehavior;
    protected AIAttackBehavior m_AttackBehavior;

    #region	--------- MOB's GLOBAL PROPERTIES

    /// <summary>
    /// Assigning the value it already holds does nothing. A real change stores it and then runs
    /// ChangeState, which may also reset the global state.
    /// </summary>
    public MobState m_MobState
    {
        get { return m_State; }
        set
        {
            if (m_State != value)
            {
                m_State = value;
                ChangeState();
            }
        }
    }

    /// <summary>
    /// Only a real change raises OnGlobalStateChanged, so repeated assignments send no extra RPCs.
    /// Two different assignments in a row, such as Won then Idle, each notify and broadcast.
    /// </summary>
    public MobGlobalState m_MobGlobalState
    {
        get { return m_GlobalState; }
        set
        {
            if (m_GlobalState != value)
            {
                m_GlobalState = value;
                OnGlobalStateChanged();
            }
        }
    }

    public float c_DelayBetweenAttacks = 1;
    public EnemyAggro m_Target;
    /// <summary>
    /// Fraction, not a whole percent. 0.1 means a new enemy needs at least 110% of the current
    /// target's aggro to replace it in AggroHasChanged.
    /// </summary>
    public float m_RequiredAggroToChangeTarget = 0.1f; //percent value

    /// <summary>
    /// Defaults to 1, 8 and 20. ApplyNeutralMobParameters overwrites it from the mob info.
    /// </summary>
    public Vector3 c_ComfortableDistanceFromTarget = new Vector3(1.0f, 8.0f, 20.0f);

    public float c_VisualRadius = 10;
    public float c_HearRadius = 3;
    public const float c_AggroSee = 50;

    public int c_WhiskerNum = 5;
    public float c_WhiskerLength = 3;
    public float c_FriendRadius = 5;
    public float c_MinAvoidAngle = 15f;
    public float c_MaxPredictionTime = 1.5f;
    public float c_AttackPredictionSpeed = 7;
    public float c_SearchTargetDelay = 1; //Максимальное время поиска цели
    public float c_SearchTargetTrailDelay = 0.5f; //Минимальное время поиска цели

    /// <summary>
    /// Captured in ApplyOrientation and used by ReturnToInitialPosition as the spot to teleport
    /// back to.
    /// </summary>
    [NonSerialized] public Vector3 c_FortifyPoint;
    /// <summary>
    /// Created lazily by SetTarget; entries are compared by reference.
    /// </summary>
    public List<EnemyAggro> m_AllYourEnemies;

    public TemperBehaviour m_Temper;
    protected MobState m_State = MobState.Stable;
    protected MobGlobalState m_GlobalState = MobGlobalState.Idle;

    protected IBrain m_Brain;

    protected Aim m_Aim;
    protected Aim m_FavoriteAim;
    #endregion

    #region Ability
    /// <summary>
    /// Pairs one enemy with its current aggro score. MemoriseEnemy reuses an existing entry for the
    /// same enemy instead of adding a second one.
    /// </summary>
    public class EnemyAggro
    {
        private BaseObject m_Enemy;
        public float m_AggroValue;
        public Vector3 m_PointToGo;

        public BaseObject Enemy
        {
            get { return m_Enemy; }
            set { m_Enemy = value; }
        }
    }

    [Serializable]
    public class MobAbility : AbilityBase
    {
        public GroupMob[] m_MobGroups;

        [Serializable]
        public class GroupMob : GroupBase
        {
            public SpellBase[] m_Spells;

            public GroupMob()
            {
            }

            /// <summary>
            /// Copies the HP and time conditions from a boss group and shares its spell array.
            /// </summary>
            public GroupMob(GameAIBoss.BossAbility.GroupBoss group)
            {
                m_MinHPCond = group.m_MinHPCond;
                m_MaxHPCond = group.m_MaxHPCond;
                m_TimeCond = group.m_TimeCond;
                m_Spells = group.m_BossSpells;
            }

            /// <summary>
            /// Builds an always-eligible group: HP 0 to 100, no time condition, one spell. The
            /// arguments are passed to SpellBase in the order level, range, delay, cooldown.
            /// </summary>
            public GroupMob(SpellType spell, float range, int level, float delay, float cooldown)
            {
                m_MinHPCond = 0;
                m_MaxHPCond = 100;
                m_TimeCond = 0;
                m_Spells = new[] {new SpellBase(spell, level, range, delay, cooldown)};
            }
        }
    }

    public MobAbility m_MobAbility;

    #endregion

    #region ---------- Controller
    public bool CanIMove()
    {
        return CanMove();
    }

    public Vector3 GetMyLocalPosition()
    {
        return GetLocalPosition();
    }

    public Vector3 GetMyPosition()
    {
        return GetPosition();
    }

    public Transform GetTransform()
    {
        return m_Transform;
    }
	public MobTag GetMobTag()
	{
		return mobTag;
	}
    public float GetHealth()
    {
        return HitPoints;
    }

    public ItemNewSlot[] GetItems()
    {
        throw new NotSupportedException();
    }

    public InstanceErrors ActivateSlotItem(int number, int key, byte rotation)
    {
        throw new NotSupportedException();
    }

    public InstanceErrors CanITakeItem(ItemNewSlot slot)
    {
        return InstanceErrors.NoError;
    }

    public float GetRating()
    {
        return 0;
    }

    public string GetBotId()
    {
        return "kek";
    }

    public IBrain GetBrain()
    {
        return m_Brain;
    }

    public void SendEmoji(byte id)
    {
    }

    public bool IsTutorial()
    {
        return false;
    }

    /// <summary>
    /// Returns only the comfortable (y) component.
    /// </summary>
    public float GetComfortableDistanceFromTarget()
    {
        return c_ComfortableDistanceFromTarget.y;
    }

    public Dictionary<ushort, GameMobBase> GetMobs()
    {
        return m_MyGameManager.GetMobs();
    }

    /// <summary>
    /// Trampolines exist only for hex arenas; any other arena manager gives null, so callers must
    /// check.
    /// </summary>
    public List<ArenaTrampoline> GetTrampolines()
    {
        var hexManager = m_MyGameManager.m_ArenaManager as ArenaManagerHex;
        if (hexManager != null)
        {
            return hexManager.GetTrampolines();
        }
        else
        {
            return null;
        }
    }

    public Dictionary<ushort, BuildingBase> GetAllBuildings()
    {
        return m_MyGameManager.m_BuildingManager.GetAllBuildings();
    }

    public BotMessageManager GetMessageManager()
    {
        return m_MyGameManager.m_ArenaManager.GetBotMessageManager();
    }

    public float GetMaxHealth()
    {
        return MaxHitPoints;
    }

    public int GetLayer()
    {
        return gameObject.layer;
    }

    public AIMesh GetAIMesh()
    {
        return m_MyGameManager.m_AIMesh;
    }

    public ArenaMode GetArenaType()
    {
        return m_MyGameManager.m_ArenaManager.m_ArenaMode;
    }

    public string GetArenaName()
    {
        return m_MyGameManager.GetLevelName();
    }

    /// <summary>
    /// Never null: a missing list becomes a new empty one.
    /// </summary>
    public List<MapBuff> GetMapBuffs()
    {
        List<MapBuff> mapBuffs = m_MyGameManager.m_ArenaManager.GetMapBuffs();
        return mapBuffs ?? new List<MapBuff>();
    }

    public GameManager GetGameManager()
    {
        return m_MyGameManager;
    }

    public List<BuffBase> GetMyBuffs()
    {
        return m_MobBuffs;
    }

    public List<ElementBase> GetSpells()
    {
        return m_AvailableSpells;
    }

    public HeroType GetHeroType()
    {
        return HeroType.Count;
    }

    public bool CanIUseAbility()
    {
        return true;
    }

    public bool IsMeDead()
    {
        return IsDead();
    }

    public float GetMyCurrentVelocity()
    {
        return GetCurrentVelocity();
    }

    public float GetGlobalCooldown()
    {
        return 1;
    }

    public float GetCurrentCooldown()
    {
        return 1;
    }
    #endregion

    private void OnArenaPlayerConnected(PlayersInfo player)
    {
        StartCoroutine(WaitPlayerInit(player));
    }

    private void OnPlayerStreakPlayer(GamePlayer gamePlayer, GamePlayer player, int streak)
    {
        m_Brain.OnPlayerStreakPlayer(gamePlayer, player, streak);
    }

    /// <summary>
    /// Checks again every PrefabManager.Coroutine_WaitForSeconds01 until the player's avatar
    /// exists, and only then hands the player to the brain.
    /// </summary>
    private IEnumerator WaitPlayerInit(PlayersInfo player)
    {
        while (player.avatar == null)
        {
            yield return PrefabManager.Coroutine_WaitForSeconds01;
        }
        m_Brain.AddPlayer(player);
    }
    
    /// <summary>
    /// The brain is cleared after the base teardown. m_Brain is null on instances that do not make
    /// decisions, hence the check.
    /// </summary>
    public override void DestroyObject()
    {
        base.DestroyObject();		
        if (m_Brain != null)
        {
            m_Brain.Clear();
        }
	}

    /// <summary>
    /// Unsubscribes the streak handler that Start added, with null checks so teardown still reaches
    /// base.OnDestroy when the manager or event manager is gone.
    /// </summary>
    protected override void OnDestroy()
    {
        if (m_MyGameManager != null)
        {
            if (m_MyGameManager.m_EventManager != null)
            {
                m_MyGameManager.m_EventManager.m_PlayerStreakPlayerGP -= OnPlayerStreakPlayer;
            }
        }
		base.OnDestroy();
    }

    /// <summary>
    /// The brain, player registration and streak subscription exist only on the decision-making
    /// instance. Players already connected are fed through OnArenaPlayerConnected one by one.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            GameObject brainGo = new GameObject("brain");
            m_Brain = brainGo.AddComponent<Brain>();
            brainGo.transform.parent = transform;
            m_Brain.SetBot(this);
            m_MyGameManager.m_ArenaManager.m_ConnectedPlayers.ForEach(OnArenaPlayerConnected);
            GetGameManager().m_EventManager.m_PlayerStreakPlayerGP += OnPlayerStreakPlayer;
        }
    }

    /// <summary>
    /// Changes every spell of the given type in every group, not only the first match; with no
    /// groups it does nothing.
    /// </summary>
    public void ChangeExecutionDelayOfTheSpell(SpellType type, float newDelay)
    {
        if (m_MobAbility != null && m_MobAbility.m_MobGroups != null && m_MobAbility.m_MobGroups.Length > 0)
        {
            foreach (MobAbility.GroupMob groupMob in m_MobAbility.m_MobGroups)
            {
                foreach (AbilityBase.SpellBase spellBase in groupMob.m_Spells)
                {
                    if (spellBase.m_SpellType == type)
                    {
                        spellBase.m_SpellExecutionDelay = newDelay;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds m_AvailableSpells from scratch. Each spell is fetched by type and level, parented
    /// to this mob and has its damage scaled by its group's m_DamageScale, cut to an int: 15 × 1.5
    /// gives 22.
    /// </summary>
    public virtual void UpdateSpells()
    {
        ClearAvailableSpells();

        if (m_MobAbility != null && m_MobAbility.m_MobGroups != null && m_MobAbility.m_MobGroups.Length > 0)
        {
            foreach (MobAbility.GroupMob groupMob in m_MobAbility.m_MobGroups)
            {
                foreach (AbilityBase.SpellBase spellBase in groupMob.m_Spells)
                {
                    spellBase.m_Spell = SpellManager.GetSpell(spellBase.m_SpellType, spellBase.m_SpellLevel);
                    spellBase.m_Spell.m_Parent = this;
                    spellBase.m_Spell.m_Damage = (int) (spellBase.m_Spell.m_Damage*groupMob.m_DamageScale);
                    m_AvailableSpells.Add(spellBase.m_Spell);
                }
            }
        }
    }

    /// <summary>
    /// Sensor enemy reports go to MemoriseEnemy and obstacle reports to ObstacleDetected. Other
    /// instances get no sensors or attack behaviour, so UpdateObject skips both there.
    /// </summary>
    protected virtual void SetupAIComponents()
    {
        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            m_SensorBehavior = new AISensors(this, c_WhiskerNum, c_WhiskerLength);
            m_SensorBehavior.AddNewEnemyListener(MemoriseEnemy);
            m_SensorBehavior.AddNewObstacleListener(ObstacleDetected);
            m_AttackBehavior = new AIActiveAttack(this);
        }
    }

    /// <summary>
    /// Order matters: ApplyNeutralMobParameters may create m_MobAbility, which UpdateSpells then
    /// turns into spells, before the AI components are set up.
    /// </summary>
    public override bool InitObject()
    {
        if (!base.InitObject()) return false;
        ApplyNeutralMobParameters();
        UpdateSpells();
        SetupAIComponents();

        return true;
    }

    /// <summary>
    /// A mob whose info names a spell gets a fresh single-group ability, replacing any earlier one.
    /// Sight and hearing share the info's visual range.
    /// </summary>
    public override MobManager.MobCommonInfo ApplyNeutralMobParameters()
    {
        MobManager.MobCommonInfo commonMobInfo = base.ApplyNeutralMobParameters();
        if (commonMobInfo.m_Spell != SpellType.None)
        {
            m_MobAbility = new MobAbility();
            m_MobAbility.m_MobGroups = new[]
            {
                new MobAbility.GroupMob(commonMobInfo.m_Spell, commonMobInfo.m_AttackRange, m_Level,
                    commonMobInfo.m_AttackDelay, commonMobInfo.m_Cooldown)
            };
        }

        c_VisualRadius = c_HearRadius = commonMobInfo.m_VisualRange;
        // x holds the minimum distance, y the comfortable and z the maximum;
        // GetComfortableDistanceFromTarget returns y.
        c_ComfortableDistanceFromTarget = new Vector3(commonMobInfo.m_MinDistance, commonMobInfo.m_ComfortableDistance,
            commonMobInfo.m_MaxDistance);
        m_Aim = commonMobInfo.m_Aim;
        m_FavoriteAim = commonMobInfo.m_Favorite;
        return commonMobInfo;
    }

    /// <summary>
    /// Target-forget listeners run before the Dead state is set and broadcast.
    /// </summary>
    public override void KillObject(ushort killTime, bool dropItems)
    {
        base.KillObject(killTime, dropItems);
        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            OnTargetForget();
            m_MobGlobalState = MobGlobalState.Dead;
        }
    }

    public override void ApplyOrientation()
    {
        base.ApplyOrientation();

        c_FortifyPoint = GetLocalPosition();
    }

    /// <summary>
    /// Resets the mob fully: drops the target, teleports to c_FortifyPoint with zero velocity and
    /// movement, goes Idle, reapplies orientation and resurrects. m_AllYourEnemies is left
    /// unchanged.
    /// </summary>
    public void ReturnToInitialPosition()
    {
        m_Target = null;
        m_Transform.localPosition = c_FortifyPoint;
        m_RigidBody.velocity = Vector3.zero;
        m_MoveVector = Vector3.zero;
        m_MobGlobalState = MobGlobalState.Idle;
        ApplyOrientation();
        RessurectObject(100, false, true);
    }

    /// <summary>
    /// A mob whose tag changed may now share a side with its old target, so the target is dropped.
    /// </summary>
    protected override void MobTagWasChanged()
    {
        base.MobTagWasChanged();
        m_Target = null;
    }

    /// <summary>
    /// When the last enemy goes, the state passes through Won to Idle, so listeners and receivers
    /// see a win before the reset. Setting Stable runs ChangeState too. Target-forget listeners are
    /// told even when there was no target.
    /// </summary>
    public void ClearTarget()
    {
        if (m_Target != null)
        {
            m_AllYourEnemies.Remove(m_Target);
            m_Target = null;
            if (m_AllYourEnemies.Count == 0)
            {
                m_MobGlobalState = MobGlobalState.Won;
                m_MobGlobalState = MobGlobalState.Idle;
                m_MobState = MobState.Stable;
            }
        }

        OnTargetForget();
    }

    /// <summary>
    /// If the removed object is the current target, it works like ClearTarget() without touching
    /// m_MobState. Otherwise only the last matching entry is removed and an empty list means Idle,
    /// with no Won step and no forget event.
    /// </summary>
    public override void ClearTarget(BaseObject target)
    {
        base.ClearTarget(target);
        if (m_Target != null && m_Target.Enemy == target)
        {
            m_AllYourEnemies.Remove(m_Target);
            m_Target = null;
            if (m_AllYourEnemies.Count == 0)
            {
                m_MobGlobalState = MobGlobalState.Won;
                m_MobGlobalState = MobGlobalState.Idle;
            }
            OnTargetForget();
        }
        else if (m_AllYourEnemies != null)
        {
            for (int i = m_AllYourEnemies.Count - 1; i >= 0; i--)
            {
                if (m_AllYourEnemies[i].Enemy == target)
                {
                    m_AllYourEnemies.RemoveAt(i);
                    break;
                }
            }
            if (m_AllYourEnemies.Count == 0)
            {
                m_MobGlobalState = MobGlobalState.Idle;
            }
        }
    }

    /// <summary>
    /// Keeps the target unless the new aggro is high enough. With m_Target at 50 and the threshold
    /// at 0.1, an aggro of 54 gives 1.08 and keeps it, while 56 gives 1.12 and switches. Fighting
    /// is set either way.
    /// </summary>
    public void AggroHasChanged(EnemyAggro aggro)
    {
        if (m_Target == null)
        {
            m_Target = aggro;
        }
        else
        {
            var percentOfAggro = aggro.m_AggroValue/m_Target.m_AggroValue;
            if (percentOfAggro >= 1.0f + m_RequiredAggroToChangeTarget)
            {
                m_Target = aggro;
            }
        }

        m_MobGlobalState = MobGlobalState.Fighting;
        OnTargetDetect(aggro.Enemy);
    }

    /// <summary>
    /// Returns the damage after the base call has had a chance to change it through the ref
    /// parameter.
    /// </summary>
    public override int DamageMob(ElementBase spell, ref byte flag, ref int damage)
    {
        base.DamageMob(spell, ref flag, ref damage);
        return damage;
    }

    public void SetTargetAnimation()
    {
    }

    /// <summary>
    /// Makes the entry the current target and adds it to the list once. A scream also reports the
    /// find through MobFoundTarget.
    /// </summary>
    public void SetTarget(EnemyAggro target, bool isScream)
    {
        if (target == null) return;

        if (m_AllYourEnemies == null)
        {
            m_AllYourEnemies = new List<EnemyAggro>();
        }
        m_Target = target;
        if (!m_AllYourEnemies.Contains(target))
        {
            m_AllYourEnemies.Add(target);
        }
        m_MobGlobalState = MobGlobalState.Fighting;
        OnTargetDetect(target.Enemy);
        if (isScream)
            m_MyGameManager.MobFoundTarget(this);
    }

    private void MovePercent()
    {
        GamePlayer p = m_MyGameManager.m_MyPlayer;
        if (p == null)
        {
            return;
        }
    }


    /// <summary>
    /// Base update runs on every instance. Brain steering, sensors, attacks and dead-body handling
    /// run only where decisions are made.
    /// </summary>
    public override void UpdateObject(float deltaTime)
    {
        base.UpdateObject(deltaTime);

        if (!m_MyGameManager.IsResponsibleForDecisions())
        {
            return;
        }

        if (m_Brain != null)
        {
            m_Brain.FixedUpdateObject(deltaTime);
            if (!m_Brain.ShouldStop())
            {
                // A zero vector from the brain means "no move target", so the mob stops. The move
                // vector is the unit direction times current velocity, projected by
                // PhysicsManager.GetLookVectorProjection with the transform's up axis.
                var posTransform = m_Brain.GetPostMoveTarget();
                if (posTransform != Vector3.zero)
                {
                    m_MoveVector = PhysicsManager.GetLookVectorProjection((posTransform - GetLocalPosition()).normalized * 
                    GetCurrentVelocity(), m_Transform.up);
                }
                else
                {
                    m_MoveVector = Vector3.zero;
                }
            }
            else
            {
                m_MoveVector = Vector3.zero;
            }
        }

        if (CanMove())
        {
            if (m_SensorBehavior != null)
            {
                m_SensorBehavior.CastWhiskers(deltaTime);
            }
            if (m_AttackBehavior != null)
            {
                m_AttackBehavior.Attack(deltaTime);
            }
        }

        // A dead mob sinks along local gravity at 0.15 of a unit per second per unit of gravity.
        // It is destroyed once real time is more than 10 seconds past m_DeathTime.
        if (IsDead())
        {
            m_Transform.localPosition += m_MyGameManager.m_PhysicsManager.GetGravityForPosition(GetLocalPosition())*(0.15f*deltaTime);

            if (Time.realtimeSinceStartup - (float) m_DeathTime > 10.0f)
            {
                DestroyObject();
            }
            return;
        }
    }

    /// <summary>
    /// None and Any accept anything except buildings with no positive aggro. Town accepts only
    /// buildings with positive aggro. Hero accepts anything that is neither a building nor another
    /// AI mob. Any other value rejects all.
    /// </summary>
    protected bool IsAim(BaseObject mob)
    {
        switch (m_Aim)
        {
            case Aim.None:
            case Aim.Any:
                if (!(mob is BuildingBase) || mob.m_AggroVal > 0)
                    return true;
                break;
            case Aim.Town:
                if (mob is BuildingBase && mob.m_AggroVal > 0)
                    return true;
                break;
            case Aim.Hero:
                if (!(mob is BuildingBase) && !(mob is GameAIBase))
                    return true;
                break;
        }

        return false;
    }

    /// <summary>
    /// Same tests as IsAim, but None is not listed, so a favorite of None never matches.
    /// </summary>
    protected bool IsFavoriteAim(BaseObject mob)
    {
        switch (m_FavoriteAim)
        {
            case Aim.Any:
                if (!(mob is BuildingBase) || mob.m_AggroVal > 0)
                    return true;
                break;
            case Aim.Town:
                if (mob is BuildingBase && mob.m_AggroVal > 0)
                    return true;
                break;
            case Aim.Hero:
                if (!(mob is BuildingBase) && !(mob is GameAIBase))
                    return true;
                break;
        }

        return false;
    }

    /// <summary>
    /// Set when the current target matched the favorite aim. Once true, later favorites no longer
    /// override the target in MemoriseEnemy.
    /// </summary>
    protected bool m_IsFavorite = false;

    /// <summary>
    /// Adds a closeness bonus of (visual radius² − distance²) / 10 to the given aggro. With a
    /// radius of 10 and a distance of 6 that is (100 − 36) / 10 = 6.4; beyond the radius the bonus
    /// is negative. Same-tag and non-aim objects are ignored.
    /// </summary>
    public void MemoriseEnemy(BaseObject mob, float aggroVal, bool changeAggro = false)
    {
        if (mob.mobTag == mobTag) return;
        if (!IsAim(mob)) return;
        EnemyAggro aggro = new EnemyAggro();
        aggro.Enemy = mob;
        aggroVal += (c_VisualRadius * c_VisualRadius - (GetLocalPosition() - mob.GetLocalPosition()).sqrMagnitude) / 10;
        aggro.m_AggroValue = aggroVal;
        if (m_Target == null)
        {
            m_IsFavorite = IsFavoriteAim(mob);
            SetTarget(aggro, true);
        }
        else
        {
            // An enemy already known has its score updated in place and is reused, so SetTarget
            // and AggroHasChanged act on the stored entry.
            EnemyAggro known = m_AllYourEnemies.Find(e => e.Enemy == mob);
            if (known != null)
            {
                known.m_AggroValue = aggroVal;
                aggro = known;
            }

            // A favorite seen while the current target is not a favorite takes over at once and
            // skips the aggro threshold.
            if (!m_IsFavorite && IsFavoriteAim(mob))
            {
                m_IsFavorite = true;
                SetTarget(aggro, true);
            }
            else if (!m_AllYourEnemies.Exists(e => e.Enemy == mob))
            {
                m_AllYourEnemies.Add(aggro);
            }

            if (changeAggro)
            {
                AggroHasChanged(aggro);
            }
        }
    }

    protected void ObstacleDetected(RaycastHit hit, int index)
    {
        if (m_OnObstacleDetectedClbck != null)
        {
            m_OnObstacleDetectedClbck(hit, index);
        }
    }

    /// <summary>
    /// Returning to Stable forces the global state to Idle before state listeners are told.
    /// </summary>
    protected virtual void ChangeState()
    {
        if (m_State == MobState.Stable)
        {
            m_MobGlobalState = MobGlobalState.Idle;
        }


        OnStateChanged();
    }

	/// <summary>
	/// Stores m_NormalMovementVelocity under "velocity", the key LoadFromSceneLoader reads back.
	/// </summary>
	public override SimpleJSONExt.JSONClass SaveToSceneLoader()
	{
        SimpleJSONExt.JSONClass node = base.SaveToSceneLoader();
        node["velocity"].AsFloat = m_NormalMovementVelocity;
        return node;
    }
	public override void LoadFromSceneLoader(SimpleJSONExt.JSONClass node, SceneLoader loader)
	{
        base.LoadFromSceneLoader(node, loader);
        m_NormalMovementVelocity = node["velocity"].AsFloat;
    }

	public virtual bool IsInBossState() { return false; }

	/// <summary>
	/// Goes through the m_MobGlobalState property, so a received state also fires local listeners.
	/// </summary>
	protected void SSC(byte newState)
	{
		m_MobGlobalState = (MobGlobalState)newState;
	}
	/// <summary>
	/// Only SyncGlobalState is handled here; every other command is left to the base class.
	/// </summary>
	public override void ApplyMessage(byte cmdId, UnnyNet.MessageInfo info, object[] arg)
	{
		base.ApplyMessage(cmdId, info, arg);

		UnnyMessages id = (UnnyMessages)cmdId;
		switch (id)
		{
			case UnnyMessages.SyncGlobalState:
            {
					if (info.m_DataSize == 1 && arg[0] is byte)
					{
						SSC((byte) arg[0]);
					}
					else
					{
						Debug.LogError("Wrong parameters in " + (UnnyMessages) cmdId);
					}
					break;
				}
		}
	}
}
