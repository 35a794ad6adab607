/*
 * Hidden passive buff that keeps throwing flowers around its target, which then become areas. On
 * the deciding side, UpdateBuff picks a random point in a ring around the target once per period
 * and sends an additional-spell request. m_FromServer marks that request as one this buff made, so
 * validation accepts it. When the request comes back, CreateSpellAdditionalFromServer launches a
 * parabolic flying prefab, and its landing callback plants a trigger area lasting m_Duration.
 * Friendly targets handled by this buff gain hit points.
 */
using UnityEngine;

public class BuffFlowerSpawn : BuffBase
{
    const float m_GravityScale = 5;

    float m_NextTime;
    float m_Period;
    float m_Duration;
    int m_Hitpoints;
    float m_Radius;
    float m_AttackTime;

    bool m_FromServer = false;

    public BuffFlowerSpawn(float period, float duration, int hitpoints, float radius, float flyTime)
    {
        m_Hitpoints = hitpoints;
        m_Period = period;
        m_Duration = duration;

        m_Radius = radius;

        m_AttackTime = flyTime;

        m_ShowIcon = false;
        m_Passive = true;
    }

    protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        // A server amount of 0 means none was sent, so the configured m_Hitpoints is used; any
        // nonzero value overrides it.
        int k = (damageFromServer == 0) ? m_Hitpoints : damageFromServer;
        target.AddHitPoints(this, ref flag, ref k, true);

        return SyncEffectOnTargetFriend(target, flag, damageFromServer);
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        // The first throw waits two periods after the parent changes; later throws come one period
        // apart.
        m_NextTime = UnnyNet.m_LastRealtime + m_Period * 2;
    }

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);

        // Only the side responsible for decisions schedules throws; other sides only receive the
        // resulting additional spells.
        if (GetGameManager().IsResponsibleForDecisions() && UnnyNet.m_LastRealtime >= m_NextTime)
        {
            m_NextTime = UnnyNet.m_LastRealtime + m_Period;

            m_FromServer = true;

            float angle = Random.value * 2 * Mathf.PI;
            // The radius is spread between half and the full m_Radius, so flowers never land right
            // at the target; for example, a radius of 4 gives 2 to 4. The offset lies in the
            // target's right/forward plane.
            float r = (0.5f + 0.5f * Random.value) * m_Radius;

            Vector3 offsetVector = m_Target.m_Transform.right * (r * Mathf.Sin(angle)) + m_Target.m_Transform.forward * (r * Mathf.Cos(angle));

            m_Parent.SendSpellAdditionalRequest(this, m_Parent.GetLocalPosition(), m_Parent.GetLocalPosition() + offsetVector);
        }
    }
    #region Validation
    public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint)
    {
        // An additional spell is accepted only while a request made by this buff is pending.
        return m_FromServer ? BaseObject.ErrorType.None : BaseObject.ErrorType.AdditionalNotFromSpell;
    }
    #endregion

    private void PlantFlower(ParabolicMover mover)
    {
        GameManager Manager = GetGameManager();

        var info = GetAppropriatePrefabInfoArea(PrefabSpellsCommon.DruidBuffFlower, PrefabSpellsCommon.DruidBuffFlowerEnemy);

        Transform effect = info.m_Transform;
        effect.SetParent(Manager.m_Spells);
        // The area is placed at the mover's cast point, aligned with its up vector, and timed from
        // the mover's start time.
        effect.localPosition = mover.GetCastPoint();
        effect.up = mover.GetUpVector();

        Manager.PrepareTriggerAreaFullMethod(mover.m_StartTime, info, this, m_Duration, float.PositiveInfinity, true, true);
    }

    public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        bool legal = base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint);

        if (!legal)
            return false;

        // Cleared, so further additional spells are rejected until the next scheduled throw.
        m_FromServer = false;

        GameManager Manager = GetGameManager();
        // The up direction at the landing point is the negated gravity there.
        Vector3 gravityNormalized = -GetPhysicsManager().GetGravityForPosition(secondPoint);

        var info = PrefabBufferAdvanced.GetInstantiatedPrefabInfo<ParabolicMover>(PrefabSpellsCommon.DruidFlyingFlower, m_Parent.GetSkinForSpells(), this);
        Transform visual = info.m_Transform;
        visual.parent = Manager.m_Spells;
        visual.localPosition = firstPoint;

        ParabolicMover mover = info.m_Component;
        mover.Init(firstPoint, secondPoint, gravityNormalized, m_AttackTime, m_Parent, m_GravityScale);

        // On landing, PlantFlower turns the flight into a ground area.
        mover.m_ExplosionCallback = PlantFlower;

        mover.m_StartTime = creationTime;

        return true;
    }
}
