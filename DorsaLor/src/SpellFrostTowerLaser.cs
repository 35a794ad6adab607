/*
 * Ball spell that a frost tower uses. The ball starts a fixed distance short of the aim point and
 * flies toward it. Enemies it hits take damage and then a slow-to-stop debuff. When the parent is
 * a TowerFrostBall, launching passes the tower's crystal position to the ball's ice creator and
 * stores the trigger ball on the tower. A declined server creation plays the tower's charge sound
 * instead.
 */
using UnityEngine;
using SimpleJSONExt;

public class SpellFrostTowerLaser : SpellBallBase
{
    public PrefabSpellsCommon m_ObjectPrefab;
    private float m_Distance;
    private DebuffSlowToStopIceTower m_SlowToStop;
    private float m_Slowdown;
    private float m_SlowdownDuration;

    /// <summary>
    /// Built from plain numbers rather than JSON. The pass ability is added here.
    /// </summary>
    public SpellFrostTowerLaser(int damage, float cooldown, float powerScale, float velocity, float size,
        float distance, float slowDown, float duration) : base(damage, cooldown, powerScale, velocity, size, false)
    {
        m_Distance = distance;
        m_Slowdown = slowDown;
        m_SlowdownDuration = duration;

        AddPassAbility();

        // For example, an offset of 5 gives a flight distance of 10.
        m_FlightDistance = m_Distance * 2;
        m_IcoType = PrefabUnsorted.IcoFrostBall;
    }

    protected override void ApplyParentChange()
    {
        // The debuff is rebuilt with the configured duration and slow value whenever the parent
        // changes.
        m_SlowToStop = new DebuffSlowToStopIceTower();
        m_SlowToStop.SetDuration(m_SlowdownDuration);
        m_SlowToStop.SetSlowValue(m_Slowdown);
        m_SlowToStop.m_ParentSpell = this;
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        bool ret = base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);

        if (!ret)
        {
            TowerFrostBall myTower = m_Parent as TowerFrostBall;
            if (myTower != null)
                myTower.PlayChargeSound();

            return false;
        }



        return true;
    }

    protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchBall(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
    {
        // Negated gravity is the local up direction at the player's position.
        Vector3 gravity = -GetPhysicsManager().GetGravityForPosition(playerPosition);

        Vector3 position = playerPosition;
        Vector3 direction = touchPoint - playerPosition;

        float distance = direction.magnitude;
        direction /= distance;
        // Example: with the aim 12 units away and m_Distance 5, the ball starts 7 units along the
        // direction. If the aim is 6 units away or closer, the start is clamped to 1 unit out.
        distance = Mathf.Max(1, distance - m_Distance);
        position += direction * distance;

        // On spherical physics, the start is rescaled to the player's distance from the origin, so
        // it stays at the player's height.
        if (GetPhysicsManager().IsSpherePhysics())
            position *= playerPosition.magnitude / position.magnitude;

        var vPre = GetPrefab();
        var res = LaunchSpellBall(creationTime, position, direction, gravity, vPre);

        TowerFrostBall twr = m_Parent as TowerFrostBall;
        if(twr != null)
        {
            FrostIceCreator icec = res.m_GameObject.GetComponent<FrostIceCreator>();
            if (icec != null)
                icec.m_CrystalPosition = twr.GetCrystalPosition();

            BallMovement ballMovement = vPre.m_BallMovement;
            if (ballMovement != null)
                ballMovement.m_NormalizeOrientation = true;

            twr.m_CurrentBall = vPre.m_TriggerBall;
        }


        return res;
    }

    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        // Сам урон
        int damage = base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);

        if (m_SlowToStop != null)
            target.AddBuff(m_SlowToStop);

        return damage;
    }

    protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
    {
        return GetAppropriatePrefabInfoBall(m_ObjectPrefab, m_ObjectPrefab);
    }

}
