/*
 * Casts an electric ball projectile. It picks the player or enemy ball prefab and moves the launch
 * point by a fixed offset along the caster's spell animation axes. The ball then animates up from
 * a lower point to where it spawned. As an ICloneSpell it reports a clone distance of 0.
 */
using UnityEngine;

public class SpellElectricBall : SpellBallBaseFocus, ICloneSpell
{
    public SpellElectricBall(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
    {
        m_IcoType = PrefabUnsorted.IcoElectricBall;
    }

    public float GetCloneDistance()
    {
        return 0;
    }

    /// <summary>
    /// The x and z parts shift the launch point right and forward in ChangeLaunchPoint, and y is
    /// used in LaunchBall.
    /// </summary>
    static Vector3 m_LaunchPoint = new Vector3(0.428f, 0.753f, 1.619f);

    protected override void ChangeLaunchPoint(ref Vector3 point)
    {
        GameMobBase mob = m_Parent as GameMobBase;
        point += mob.m_SpellAnimationDirection * m_LaunchPoint.z;
        point += mob.m_SpellAnimationRight * m_LaunchPoint.x;
    }

    protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchBall(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
    {
        PrefabBufferAdvanced.PrefabInfoBallObject info = base.LaunchBall(creationTime, playerPosition, touchPoint);
        BallMovement ball = info.m_BallMovement;
        // The ball starts 1.5 − 0.753 = 0.747 units below its spawn position along the caster's up
        // and animates from there.
        ball.AnimateFromPoint(ball.m_Transform.localPosition - m_Parent.m_Transform.up * (1.5f - m_LaunchPoint.y));
        return info;
    }

    protected override GameObject GetHitPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.EB_Hit, m_Parent.GetSkinForSpells());
    }

    protected override GameObject GetExplosionPrefab()
    {
        return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.EB_Explosion, m_Parent.GetSkinForSpells());
    }

    protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
    {
        return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.ElectricBall, PrefabSpellsCommon.ElectricBallEnemy);
    }
}
