/*
 * Fires a mortar shell along a parabola and applies area damage where it lands.
 * CreateSpellFromServer starts from the tower's launch point when the parent is a
 * TowerFollowingBase. CreateCometCircle sets up the ParabolicMover, a launch puff and the warning
 * ring. The mover then calls ExplosionCallBack, which casts the area on the deciding side and
 * shows explosion, trace and camera shake near the viewer. The prefab getters are virtual so
 * subclasses can swap visuals.
 */
using UnityEngine;
using System;
using DorsaLor;

using Type = System.Int32;
using Types = System.Byte;

public class SpellMortair : SpellArea
{
    /// <summary>
    /// x is a base flight time and y a time per unit of distance; both feed the flight time in
    /// CreateCometCircle.
    /// </summary>
    public Vector2 m_DelayedPhysics;
    /// <summary>
    /// Passed to the mover with the flight time. Only the numeric constructor changes it; the JSON
    /// constructor keeps 4.
    /// </summary>
    private float m_GravityScale = 4.0f;

    public SpellMortair(int damage, float cooldown, float powerScale, Vector2 delayedPhysics, float radius, float gScale) :
        base(damage, cooldown, powerScale)
    {
        m_DelayedPhysics = delayedPhysics;
        m_GravityScale = gScale;
        m_Radius = radius;
    }

    public SpellMortair(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
        : base(json, baseJson)
    {
        // "period" becomes the fixed part of the flight time and "time" the per-distance part.
        m_DelayedPhysics = new Vector2(
                        GetValueForKey("period", json, baseJson).AsFloat,
                        GetValueForKey("time", json, baseJson).AsFloat);
    }

    public override bool CreateSpellFromServer(UInt16 creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
            return false;

        TowerFollowingBase trm = m_Parent as TowerFollowingBase;
        if (trm != null)
        {
            // A tower fires from its own launch point instead of the firstPoint it was sent.
            firstPoint = trm.GetLaunchPoint();
        }

        CreateCometCircle(firstPoint, secondPoint, trm);

        return true;
    }

    ///<summary>
    ///Get the type of prefab corresponding to your ball
    ///</summary>
    protected virtual PrefabBufferAdvanced.TypePrefabInfo<ParabolicMover> GetPrefab()
    {
        return PrefabBufferAdvanced.GetInstantiatedPrefabInfo<ParabolicMover>(
            PrefabSpellsCommon.MortairBall,
            m_Parent.m_MyGameManager.m_BuildingManager.GetSkin(BuildingManager.SkinType.Buildings),
            this,
            false);
    }

    ///<summary>
    ///Get the explosion prefab
    ///</summary>
    protected virtual GameObject GetPrefabExplosion()
    {
        return PrefabManager.GetInstantiatedPrefab(
            PrefabSpellsCommon.MortarExplosion,
            m_Parent.m_MyGameManager.m_BuildingManager.GetSkin(BuildingManager.SkinType.Buildings),
            true);
    }

    protected virtual GameObject GetPrefabTrace()
    {
        return PrefabManager.GetInstantiatedPrefab(
            PrefabSpellsCommon.ExplosionTrace,
            m_Parent.m_MyGameManager.m_BuildingManager.GetSkin(BuildingManager.SkinType.Buildings),
            true);
    }

    protected virtual GameObject GetPrefabPuff(Transform trm)
    {
        return PrefabManager.GetInstantiatedPrefab(
            PrefabSpellsCommon.MortairPuff,
              trm,
            m_Parent.m_MyGameManager.m_BuildingManager.GetSkin(BuildingManager.SkinType.Buildings)
        );
    }
    /// <summary>
    /// Runs when the ParabolicMover's shell lands, at the mover's cast point.
    /// </summary>
    private void ExplosionCallBack(ParabolicMover mover)
    {
        GameManager manager = GetGameManager();

        if (manager != null)
        {
            Vector3 position = mover.GetCastPoint();
            // The damage area uses m_Radius, the same radius that sizes the warning ring.
            if (manager.IsResponsibleForDecisions())
                CastSpellAreaAtPoint(this, position, m_Radius);

            // Effects are built only near the viewer. Each getter may return null, and the effect
            // is then skipped.
            if (manager.IsPointCloseToBeVisible(position))
            {
                Vector3 v3Normal = -GetPhysicsManager().GetGravityForPosition(position);
                {
                    GameObject gameEffect = GetPrefabExplosion();
                    if (gameEffect != null)
                    {
                        Transform trm = gameEffect.transform;
                        trm.parent = manager.m_Spells;
                        trm.localPosition = position;
                        trm.up = v3Normal;
                    }
                }
            }

            if (manager.IsPointCloseToBeVisible(position))
            {
                Vector3 v3Normal = -GetPhysicsManager().GetGravityForPosition(position);
                {
                    GameObject gameEffect = GetPrefabTrace();
                    if (gameEffect != null)
                    {
                        Transform trm = gameEffect.transform;
                        trm.parent = manager.m_Spells;
                        trm.localPosition = position;
                        trm.up = v3Normal;
                    }
                }
                // Shakes with power 20 centred on the impact.
                CameraShakeAnimation.ShakeWithPower(20f, position);
            }
        }
    }

    public void CreateCometCircle(Vector3 playerPosition, Vector3 touchPoint, TowerFollowingBase mortair)
    {
        GameManager manager = GetGameManager();
        // Up for the flight is opposite to gravity at the midpoint between launch and target.
        Vector3 v3Normal = -GetPhysicsManager().GetGravityForPosition((touchPoint + playerPosition) / 2);

        PrefabBufferAdvanced.TypePrefabInfo<ParabolicMover> ballparam = GetPrefab();
        Transform instance = ballparam.m_Transform;

        instance.parent = manager.m_Spells;
        instance.localPosition = playerPosition;

        // Base 0.5, per-unit 0.1 and 20 units of distance give a flight time of 0.5 + 0.1 * 20 =
        // 2.5.
        float distMethod = m_DelayedPhysics.x + m_DelayedPhysics.y * (touchPoint - playerPosition).magnitude;
        ParabolicMover mover = ballparam.m_Component;

        mover.Init(playerPosition, touchPoint, v3Normal, distMethod, m_Parent, m_GravityScale);
        mover.m_ExplosionCallback = ExplosionCallBack;

        // The puff is attached to the tower's shoot transform, so it needs a visible launch and a
        // tower that has one.
        if(manager.IsPointVisible(playerPosition) && mortair != null && mortair.m_ShootTrm != null)
        {
            GameObject puff = GetPrefabPuff(mortair.m_ShootTrm);
            puff.transform.parent = mortair.m_ShootTrm;
        }

        if (manager.IsPointVisible(playerPosition))
        {
            {
                // The ring uses the same flight time and radius as the shell, so it marks where
                // and when the hit lands.
                MakeEnemyRing(
                    distMethod,
                    m_Radius,
                    manager.m_Spells,
                    touchPoint);
            }
        }

    }

    protected override PrefabSpellsCommon GetRingPrefabName()
    {
        // A friendly caster gets the FrostIceStormWarnRing prefab instead of the base ring.
        if (GetGameManager().IsMyFriend(m_Parent))
            return PrefabSpellsCommon.FrostIceStormWarnRing;
        return base.GetRingPrefabName();
    }
}
