/*
 * Drives a chain lightning object. It flies to a target mob and applies the spell's effect on
 * arrival. After a short pause it picks the nearest enemy within jump distance that it has not hit
 * yet, and it repeats until it reaches the jump count or finds no target. InitWithSpell must run
 * before FixedUpdate, which reads m_Spell on every step. Target search and effect application run
 * only where the game manager is responsible for decisions. EffectWasApplied records each hit,
 * advances the jump counter and re-arms the delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class Lightning : MonoBehaviour
{
    private const float JumpDelay = 0.1f;
    private const float JumpSpeed = 30.0f;

    private GameMobBase m_CurrentTarget;
    private float m_CurrentJumpDelay;
    private int m_JumpsCount;
    private float m_JumpDistance;
    public int m_CurrentJump;
    private bool m_MultiAttack;
    private List<GameMobBase> m_DamagedMobs = new List<GameMobBase>();

    private SpellElectricLightning m_Spell;
    private Transform m_Transform;


    public void StopJumping()
    {
        var ball = GetComponent<SpellTriggerBall>();
        ball.DestroyBall(SpellTrigger.DestroyType.Normal);
        m_DamagedMobs.Clear();
    }

    void Awake()
    {
        m_Transform = transform;
    }


    public void SpellEventToTarget(GameMobBase mob)
    {
        m_CurrentTarget = mob;
    }


    void FixedUpdate()
    {
        var st = m_Spell.GetGameManager();

        if (m_CurrentTarget != null)
        {
            // The aim point is 1.5 units along the target's up axis from its position.
            Vector3 delta = m_CurrentTarget.m_Transform.position - m_Transform.position + m_CurrentTarget.m_Transform.up * 1.5f;
            float dist = delta.magnitude;
            // Arrival means the gap is within one step of travel, for example 30 * 0.02 = 0.6
            // units. The object then snaps onto the aim point and takes the target's parent.
            if (dist < JumpSpeed * Time.fixedDeltaTime)
            {
                m_Transform.position = m_CurrentTarget.m_Transform.position + m_CurrentTarget.m_Transform.up * 1.5f;
                m_Transform.parent = m_CurrentTarget.m_Transform.parent;

                if (st.IsResponsibleForDecisions())
                    m_Spell.ApplyEffectOnTarget(m_CurrentTarget);

                m_CurrentTarget = null;
            }
            else
            {
                // Rescales delta to length 30, so the object moves at JumpSpeed units per second.
                delta *= JumpSpeed / dist;
                m_Transform.position += delta * Time.fixedDeltaTime;
            }

            return;
        }

        // Здесь всё уже решает сервер
        if (!st.IsResponsibleForDecisions())
            return;

        // The counter stays at zero until the first EffectWasApplied, so no jumping happens before
        // the first hit.
        if (m_CurrentJump <= 0)
            return;

        m_CurrentJumpDelay -= Time.fixedDeltaTime;
        if (m_CurrentJumpDelay <= 0)
        {
            // The jump limit is checked only after the delay has run out, so the last hit still
            // gets its pause before the chain stops.
            if (m_CurrentJump == m_JumpsCount)
            {
                StopJumping();
                return;
            }

            if (m_CurrentTarget == null)
            {
                m_Transform.parent = null;
                // The next target is the closest enemy within the jump distance that the chain has
                // not hit yet.
                foreach (GameMobBase mob in st.GetAllEnemiesInRadius(m_Spell.m_Parent, m_Transform.position, m_JumpDistance))
                {
                    if (!m_DamagedMobs.Contains(mob) && (m_CurrentTarget == null || (mob.m_Transform.position - m_Transform.position).sqrMagnitude < (m_CurrentTarget.m_Transform.position - m_Transform.position).sqrMagnitude))
                        m_CurrentTarget = mob;
                }
                // If no unhit enemy is in range, the chain ends.
                if (m_CurrentTarget == null)
                {
                    StopJumping();
                }
                else
                {
                    m_Spell.m_Parent.SpellEventToTarget(m_Spell, m_CurrentTarget.m_InstanceId);
                }
            }
        }
    }

    public void EffectWasApplied(GameMobBase mob)
    {
        if (mob == null)
        {
            StopJumping();
            return;
        }

        // The first hit turns off the ball's collider, movement and trigger, so from then on only
        // this class moves the object.
        if (m_CurrentJump == 0)
        {
            Collider tmpCollider = GetComponent<Collider>();
            if (tmpCollider != null)
                tmpCollider.enabled = false;

            var move = GetComponent<BallMovement>();
            if (move != null)
                Destroy(move);

            var ball = GetComponent<SpellTriggerBall>();
            if (ball != null)
                ball.enabled = false;

        }

        // With multi-attack, only the latest mob is excluded from the search, so the chain can
        // return to mobs it hit earlier.
        if (m_MultiAttack)
        {
            m_DamagedMobs.Clear();
        }

        m_DamagedMobs.Add(mob);

        // The object rides on the hit mob during the pause.
        m_Transform.parent = mob.m_Transform;

        m_CurrentJump++;
        m_CurrentJumpDelay = JumpDelay;        
    }

    public void InitWithSpell(SpellElectricLightning spell, float jumpDistance, int jumpsCount, bool multiAttack)
    {
        m_Spell = spell;
        m_JumpDistance = jumpDistance;
        m_JumpsCount = jumpsCount;
        m_MultiAttack = multiAttack;
    }

}
