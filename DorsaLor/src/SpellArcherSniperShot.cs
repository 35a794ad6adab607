/*
 * Locks onto the enemy closest to the aim point and fires a series of homing shots at it while the
 * caster stays stunned. IsSpellInstantiationAppropriate stores the target id in the first point,
 * and CreateSpellFromServer resolves it, shows an aim effect, adds the casting stun and schedules
 * the first shot. Each frame UpdateSpell keeps the caster stunned and, on the deciding side, sends
 * an additional request once m_Time has passed. Creating that request runs Shoot, which spawns a
 * homing ball and schedules the next shot. StopShooting ends the series once the count is reached,
 * the target dies or disappears, the stun ends, or the spell is stopped.
 */
using UnityEngine;
using SimpleJSONExt;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellArcherSniperShot : SpellBallBase
{
    /// <summary>
    /// Radius around the aim point that is searched for the closest enemy.
    /// </summary>
    const float SearchRadius = 5f;

    private int m_ShotsCount;
    private float m_Period;

    private BuffCastingStun m_CastingStun = null;
    private BuffBase m_ActiveStun = null;

    private bool m_FromServer = false;

    private float m_Time = 0;

    private BaseObject m_MyTarget = null;

    /// <summary>
    /// Shots fired in the current series; reset by StopShooting and when a series starts.
    /// </summary>
    private int m_CurrentShot;

    private GameObject m_AimObject = null;

    private SniperShotAnimation m_SniperAnimation = null;

    //##################################

    //##################################
    public SpellArcherSniperShot(JSONClass json, JSONClass baseJson)
        : base(json, baseJson)
    {
        m_ShotsCount = GetValueForKey("count", json, baseJson).AsInt;
        m_Period = GetValueForKey("period", json, baseJson).AsFloat;
    }

    //##################################
    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        // float.MaxValue is passed so the stun does not run out on its own; StopShooting ends it
        // through the active buff that AddBuff returns.
        m_CastingStun = new BuffCastingStun(float.MaxValue);
        m_CastingStun.m_ParentSpell = this;
    }

    //##################################
    public override void UpdateSpell(float deltaTime)
    {
        base.UpdateSpell(deltaTime);

        if (m_ActiveStun != null && m_ActiveStun.isActive())
        {
            if (m_MyTarget == null || m_MyTarget.IsDead())
                StopShooting();
            else
            {
                // Additional requests are sent only from the deciding side, and m_Time holds the
                // time of the next shot.
                if (GetGameManager().IsResponsibleForDecisions() && UnnyNet.m_LastRealtime >= m_Time)
                {
                    m_FromServer = true;
                    m_Parent.SendSpellAdditionalRequest(this, m_Parent.GetLocalPosition(), Vector3.zero);
                }

                // The caster is stunned again every frame while the series lasts.
                m_Parent.StunObject();
            }
        }
        else if (m_AimObject != null)
            StopShooting();
    }

    //##################################
    public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint)
    {
        // Only requests raised in UpdateSpell pass; an additional request that arrives while
        // m_FromServer is false is denied.
        return (m_FromServer ? BaseObject.ErrorType.None : BaseObject.ErrorType.ActionDenied);
    }

    //##################################
    protected override GameObject GetExplosionPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab((GetGameManager().IsMyFriend(m_Parent) ? (PrefabSpellsCommon.ArcherSnipeShotExplosion) : (PrefabSpellsCommon.ArcherSnipeShotExplosionEnemy)), m_Parent.GetSkinForSpells());
    }

    //##################################
    protected override GameObject GetExplosionDirectedPrefab()
    {
        return GetExplosionPrefab();
    }

    //########################################
    public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint))
            return false;
        
        Shoot(creationTime);
        return true;
    }

    //#####################################
    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        GameMobBase target = SpellCastArea.GetClosestEnemyMobInRadius(m_Parent, SecondPoint, SearchRadius);

        if (target != null)
        {
            // The target's instance id is encoded into FirstPoint, and CreateSpellFromServer
            // decodes it again.
            FirstPoint = GetVectorFromId(target.m_InstanceId);
            vectorsWereChanged = true;
            return BaseObject.ErrorType.None;
        }

        vectorsWereChanged = false;
        return BaseObject.ErrorType.NoTargetFound;
    }

    //#####################################
    public override void StopSpell()
    {
        base.StopSpell();

        StopShooting();
    }

    //#####################################
    private void StopShooting()
    {
        m_CurrentShot = 0;

        if (m_ActiveStun != null)
            m_ActiveStun.StopBuff();

        var animation = (m_Parent as GameMobBase).m_MobAnimation as ArcherAnimation;

        if (animation != null)
            animation.StopSniperPose();

        if (m_AimObject != null)
        {
            PrefabsBuffer.LetPrefabGo(m_AimObject, null, false);
            m_AimObject = null;
        }
    }

    //#####################################
    private void Shoot(ushort creationTime)
    {
        m_CurrentShot++;

        // The last shot still fires: with an m_ShotsCount of 3, the first two shots schedule the
        // next one after m_Period and the third stops the series, giving three balls.
        if (m_CurrentShot >= m_ShotsCount)
            StopShooting();
        else
        {
            m_Time = UnnyNet.m_LastRealtime + m_Period;
        }

        if (m_MyTarget != null)
        {
            GameManager gameManager = GetGameManager();

            // Создаем шар
            PrefabBufferAdvanced.PrefabInfoBallObject info = GetAppropriatePrefabInfoBall(PrefabSpellsCommon.ArcherSniperBall,
                PrefabSpellsCommon.ArcherSniperBallEnemy);

            // The ball starts 1.5 units above the caster along the caster's up axis.
            Vector3 playerPos = m_Parent.GetLocalPosition() + m_Parent.m_Transform.up * 1.5f;

            Transform newTransform = info.m_Transform;

            newTransform.parent = gameManager.m_Spells;
            newTransform.localPosition = playerPos;

            BallMovement_Target movement = info.m_BallMovement as BallMovement_Target;
            movement.InitBall(GetPhysicsManager(), m_Velocity, m_MyTarget);

            SpellTriggerBallTarget trigger = info.m_TriggerBall;

            if (gameManager.IsResponsibleForDecisions())
            {
                trigger.SetEffect(this);
                // The ball passes through objects and stops only at players.
                trigger.m_PassThroughObjects = true;
                trigger.m_StopOnlyAtPlayers = true;
                movement.SetEffect(this, trigger);
            }
            else
                trigger.DeactivateForClient();

            PrefabWasInstantiatedForSpell(info.m_GameObject, false);
            gameManager.AddBallTrigger(info.m_GameObject, creationTime, this, movement);

            ArcherAnimation animation = (m_Parent as GameMobBase).m_MobAnimation as ArcherAnimation;

            if (animation != null)
                animation.SniperShotWasMade();
        }
    }

    //##################################
    protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchBall(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
    {
        // The regular ball launch is disabled, so balls come only from Shoot.
        return null;
    }

    //#####################################
    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        // The target lookup, aim effect, counter reset, stun and first-shot time are set only when
        // the base call returns false, and the method then returns false as well.
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
        {
            ushort id = GetIdFromVector(firstPoint);
            m_MyTarget = GetGameManager().GetObjectById(id);

            if (m_MyTarget != null)
                CreateAnimation();

            m_CurrentShot = 0;

            m_ActiveStun = m_Parent.AddBuff(m_CastingStun);

            // The first shot comes after the spell execution delay.
            m_Time = UnnyNet.m_LastRealtime + c_SpellExecutionDelay;

            return false;
        }

        return true;
    }

    //####################################
    void CreateAnimation()
    {
        // The aim effect is parented to the caster and tracks the target through
        // SniperShotAnimation; StopShooting returns it to the prefab buffer.
        m_AimObject = PrefabManager.GetInstantiatedPrefab((GetGameManager().IsMyFriend(m_Parent) ? (PrefabSpellsCommon.ArcherSnipeShotAim) : (PrefabSpellsCommon.ArcherSnipeShotAimEnemy)), 
            m_Parent.m_Transform, m_Parent.GetSkinForSpells());

        m_SniperAnimation = m_AimObject.GetComponent<SniperShotAnimation>();
        
        m_SniperAnimation.SetTarget(m_MyTarget.m_Transform);
    }

    //##################################
    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace("[count]", m_ShotsCount.ToString());

        return base.InsertParamsInLocalization(loc, player);
    }

};
