/*
 * Ends a fast movement with a hit on one chosen target. When charging stops, the side responsible
 * for decisions applies the parent spell's effect to m_TargetToAttack if it is within the radius
 * of the caster. While attached to a mob it plays a kick animation and a shadow-attack prefab
 * parented to the mob; both are released on detach.
 */
using UnityEngine;

public class BuffFastMovementShuriken : BuffFastMovement
{
    private float m_RadiusSqr;
    public BaseObject m_TargetToAttack;

    private GameMobBase m_Mob;

    private GameObject m_Object;

    public BuffFastMovementShuriken(float duration, float radius)
        : base(duration)
    {
        // Stored squared so the distance check compares squared magnitudes, e.g. radius 3 is
        // stored as 9.
        m_RadiusSqr = radius * radius;
    }

    public override void StopCharging()
    {
        // Runs before base.StopCharging, which clears m_Charging and moves the target to the end
        // point, so the distance is measured from where m_Parent is at that moment.
        if (m_Charging && GetGameManager().IsResponsibleForDecisions())
        {
            if (m_TargetToAttack != null)
            {
                float distanceSqr = (m_TargetToAttack.GetLocalPosition() - m_Parent.GetLocalPosition()).sqrMagnitude;
                if (distanceSqr <= m_RadiusSqr)
                {
                    m_ParentSpell.ApplyEffectOnTarget(m_TargetToAttack);
                }
            }
            else
            {
                Debug.LogError("No Target To Attack " + GetType());
            }
        }

        base.StopCharging();
    }

    protected override void AttachAnimation()
    {
        base.AttachAnimation();

        m_Mob = m_Target as GameMobBase;
        if (m_Mob != null)
        {
            m_Mob.m_MobAnimation.StartKickAnimation();

            m_Object = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ShadowAttack, m_Mob.GetSkinForSpells(), true);
            m_Object.transform.SetParent(m_Mob.m_Transform);
        }
    }

    protected override void DetachAnimation()
    {
        base.DetachAnimation();

        if (m_Mob != null)
        {
            m_Mob.m_MobAnimation.StopKickAnimation();

            PrefabsBuffer.LetPrefabGo(m_Object);
        }
    }
}
