/*
 * Draws and drives a tower laser that keeps damaging one target, growing the damage on each hit up
 * to a cap. ApplyParentChange records the parent when it is a MOBA_Tower. AttachAnimation spawns
 * the beam and tells that tower to start attacking, and DetachAnimation releases the beam and
 * tells it to stop. While the beam exists, UpdateBuff re-aims it every update, and
 * AdjustSpellAnimation hides it while the target mob is not visible.
 */
using System;
using UnityEngine;
using DorsaLor;


using Type = System.Int32;
using Types = System.Byte;

public class SpellMOBALaser : DebuffTakeDamage
{
    /// <summary>
    /// Length of the beam prefab along its up axis, in local units; the beam's y scale is the
    /// target distance divided by this.
    /// </summary>
    private const float PrefabBeamLength = 8.0f;

    /// <summary>
    /// Added to m_Damage after each ApplyEffectOnTargetEnemy call, with m_MaxDamage as the cap.
    /// </summary>
    int m_DamageIncreasePerTick = 20;

    int m_MaxDamage;
    /// <summary>
    /// Offset from the parent's local position where the beam starts; used both as the laser's
    /// local position and as the aim origin.
    /// </summary>
    public Vector3 m_ShootPoint = new Vector3(0, 5, 0);

    /// <summary>
    /// Null when the parent is not a MOBA_Tower; the tower start and stop calls are then skipped.
    /// </summary>
    private MOBA_Tower m_TowerParent;

    Transform m_LaserTrm;
    ParticleSystemRenderer m_ParticlesToScale;
    Transform m_BeamTrm;

    private float totalTime;

    /// <summary>
    /// The duration is float.MaxValue, so the debuff lasts until it is removed, and no icon is
    /// shown for it.
    /// </summary>
    public SpellMOBALaser(int baseDmg, int tickDmg, float period, int maxDmg)
    {
        m_Damage = baseDmg;
        m_DamageIncreasePerTick = tickDmg;
        SetDuration(float.MaxValue);
        m_Period = period;
        m_MaxDamage = maxDmg;
        m_ShowIcon = false;
    }

    /// <summary>
    /// The base call runs before the increase, so each application uses the damage from the
    /// previous step. With base 50, tick 20 and max 100, successive calls use 50, 70, 90, 100, 100.
    /// </summary>
    override protected int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = (byte)0, UInt16 damageFromServer = (ushort)0)
    {
        int toReturn = base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
        m_Damage = Math.Min(m_DamageIncreasePerTick + m_Damage, m_MaxDamage);
        return toReturn;
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();
        m_TowerParent = m_Parent as MOBA_Tower;
    }

    /// <summary>
    /// Whether the laser object is currently active, so SetActive runs only when visibility
    /// actually changes.
    /// </summary>
    private bool m_Visible = true;

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);

        // m_LaserTrm is null before AttachAnimation and after DetachAnimation, which stops aiming
        // while no beam exists.
        if (m_LaserTrm!=null)
        {
            AdjustSpellAnimation();
        }

        totalTime += deltaTime;
    }

    void AdjustSpellAnimation()
    {
        // A target that is not a GameMobBase is always treated as visible.
        GameMobBase gp = m_Target as GameMobBase;
        if (gp != null && !gp.m_Visible)
        {
            if (m_Visible)
            {
                m_Visible = false;
                m_LaserTrm.gameObject.SetActive(false);
            }
            return;
        }
        else if (!m_Visible)
        {
            m_Visible = true;
            m_LaserTrm.gameObject.SetActive(true);
        }


        // Aims at a point 1.5 gravity vectors against gravity from the target, i.e. raised off the
        // surface, measured from the shoot point on the parent.
        Vector3 delta = m_Target.GetLocalPosition() -
            m_Target.m_MyGameManager.m_PhysicsManager.GetGravityForPosition(m_Target.GetLocalPosition()) * 1.5f
            - (m_Parent.GetLocalPosition() + m_ShootPoint);
        float dist = delta.magnitude;
        m_LaserTrm.up = delta / dist;
        // Stretches only the y axis. A 16-unit distance gives a y scale of 2.
        m_LaserTrm.localScale = Vector3.up * (dist / PrefabBeamLength);

        m_ParticlesToScale.lengthScale = dist;
        m_ParticlesToScale.pivot = new Vector3(0, dist / 4, 0);
    }

    protected override void AttachAnimation()
    {
        base.AttachAnimation();

        GameObject newLaser = PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyFriend(m_Parent) ?
            PrefabSpellsCommon.MOBATowerBeamLaser :
            PrefabSpellsCommon.MOBATowerBeamLaserEnemy);

        m_LaserTrm = newLaser.transform;
        m_LaserTrm.parent = m_Parent.m_Transform;
        m_LaserTrm.localPosition = m_ShootPoint;

        m_BeamTrm = m_LaserTrm.Find("Beam");
        ParticleSystem beamParticle = m_BeamTrm.GetComponent<ParticleSystem>();
        m_ParticlesToScale = beamParticle.GetComponent<ParticleSystemRenderer>();

        // Aims the beam as soon as it is created, so it does not show unaimed for one update.
        AdjustSpellAnimation();

        if (m_TowerParent != null)
        {
            m_TowerParent.StartAttacking(m_Target);
        }
    }

    protected override void DetachAnimation()
    {
        base.DetachAnimation();

        // The beam goes back to the prefab buffer, and the field is cleared so UpdateBuff stops
        // adjusting it.
        PrefabsBuffer.LetPrefabGo(m_LaserTrm.gameObject);
        m_LaserTrm = null;

        if (m_TowerParent != null)
        {
            m_TowerParent.StopAttacking(m_Target);
        }
    }
}
