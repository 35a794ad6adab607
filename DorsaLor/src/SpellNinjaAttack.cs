/*
 * Implements a timed combo of up to m_AttacksCount dash attacks. Each step takes its own animation
 * length, travel, hit time and radius scale from parallel three-entry tables indexed by m_Attack.
 * The deciding side advances m_Attack in CreateSpellFromServer and passes it to other sides in
 * thirdPoint.x; every side records m_LastTime there. IsSpellReady lets the next step skip the
 * cooldown while it is within m_MaxTime of the previous step and at least m_AttacksPeriod after
 * it. The final step deals m_Damage2 and can stun, and the charge methods report steps left and
 * the remaining window.
 */
using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellNinjaAttack : FastMovement, IChargeElement
{
    private float m_Velocity;
    private BuffFastMovementNinjaAttack m_Buff;
    private int m_Attack;

    private DebuffStun m_Stun;
    private float m_StunDuration;

    private BuffBase m_CurrentBuff;

    /// <summary>
    /// Per-step tables indexed by m_Attack, where index 0 is the first step of the combo.
    /// </summary>
    private readonly float[] AnimationDurations = new float[]{
        0.7f,
        0.56666666f,
        1.0666667f
    };
    private readonly float[] HitTranslates = new float[]{
        1.5f,
        3f,
        1.5f
    };
    private readonly float[] HitTimes = new float[]{
        0.53f,
        0.5f,
        0.42f
    };
    private readonly float[] HitRadiusScale = new float[]{
        0.9f,
        1.1f,
        1.2f
    };

    private float m_MaxTime;
    private ushort m_Damage2;
    private int m_AttacksCount;
    private float m_AttacksPeriod;
    /// <summary>
    /// Starting far in the past puts the first attack outside the combo window, so it goes through
    /// the normal cooldown.
    /// </summary>
    private float m_LastTime = -1000;

    public SpellNinjaAttack(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_Velocity = GetValueForKey("velocity", json, baseJson).AsFloat;

        m_StunDuration = GetValueForKey("duration", json, baseJson).AsFloat;

        m_MaxTime = GetValueForKey("time", json, baseJson).AsFloat;

        m_Damage2 = (ushort)GetValueForKey("damage2", json, baseJson).AsInt;

        m_AttacksCount = GetValueForKey("count", json, baseJson).AsInt;

        m_AttacksPeriod = GetValueForKey("period", json, baseJson).AsFloat;

        m_DamageType = DamageType.Physic;
    }

    protected override void ApplyParentChange()
    {
        m_Buff = new BuffFastMovementNinjaAttack(0, m_Radius, m_Velocity);
        m_Buff.m_ParentSpell = this;

        // A stun is built only when the configured duration exceeds 0.01; otherwise m_Stun stays
        // null and the final hit skips it.
        if (m_StunDuration > 0.01f)
        {
            m_Stun = new DebuffStun(m_StunDuration);
            m_Stun.m_ParentSpell = this;
        }
    }

    public override float GetDistance()
    {
        // Travel of the current step; for example, step 1 at velocity 10 gives 0.5667 * 10 ≈ 5.67
        // units.
        return AnimationDurations[m_Attack] * m_Velocity;
    }

    private float GetHitTranslate()
    {
        return HitTranslates[m_Attack];
    }

    private float GetHitTime()
    {
        return HitTimes[m_Attack];
    }

    public override float GetRadius()
    {
        // For example, step 2 with radius 2 gives 1.2 * 2 = 2.4.
        return HitRadiusScale[m_Attack]*m_Radius;
    }

    private float GetDuration()
    {
        return AnimationDurations[m_Attack];
    }

    public override void CastSpell(BaseObject target, Intellect intellect)
    {
        // The unscaled m_Radius also serves as the engage range, and farther targets get no
        // request.
        if(Vector3.Distance(target.GetLocalPosition(), m_Parent.GetLocalPosition()) > m_Radius)
        {
            return;
        }
        m_Parent.SendSpellRequest(this, m_Parent.GetLocalPosition(), target.GetLocalPosition(), Vector3.zero);
    }

    public override bool IsSpellReady()
    {
        if(!m_Parent.CanUseAbility(m_IgnoredStatesToUseAbilities) || m_ExecutionDelayInfo.m_Casting)
        {
            return false;
        }

        var currentTime = UnnyNet.m_LastRealtime;

        // The combo path requires being inside the window, past the period, and not on the last
        // step. With time 2, period 0.5 and count 3 after a step at t = 10: t = 10.3 is too soon,
        // t = 10.6 qualifies, and t = 12.1 falls back to the cooldown.
        if (IsNextAttackAvaialbleByTime(currentTime) && currentTime - m_LastTime >= m_AttacksPeriod && m_Attack < m_AttacksCount - 1)
        {
            return true;
        }

        return GetTimeLeft() <= 0f;
    }

    public override bool CreateSpell(Vector3 point, bool sendCustomRequest = true)
    {
        if (IsSpellReady())
        {
            if (sendCustomRequest)
            {
                SendSpellRequest(point, Vector3.zero);
            }
            return true;
        }
        return false;
    }

    public override bool CreateSpell(GameGestures.GestureTouch gesture, bool sendCustomRequest = true)
    {
        if (IsSpellReady())
        {
            if (sendCustomRequest)
            {
                var secondPoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetCastPoint());
                // A zero projection sends no request, though true is still returned.
                if (secondPoint != Vector3.zero)
                {
                    SendSpellRequest(secondPoint, Vector3.zero);
                }
            }
            return true;
        }
        // When the spell is not ready, the base handles the gesture with sending disabled.
        return base.CreateSpell(gesture, false);
    }

    private bool IsNextAttackAvaialbleByTime(float time)
    {
        return time - m_LastTime < m_MaxTime;
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint, ref Vector3 thirdPoint)
    {
        var currentRealTime = UnnyNet.m_LastRealtime;
        if (GetGameManager().IsResponsibleForDecisions())
        {
            var attackAvaialbleByTime = IsNextAttackAvaialbleByTime(currentRealTime);
            // The chain restarts at step 0 when the window has lapsed or the last step was just
            // used; otherwise it advances by one.
            if (!attackAvaialbleByTime || m_Attack == m_AttacksCount - 1)
            {
                m_Attack = -1;
            }

            m_Attack++;
            // The 0.5 offset keeps the receiver's (int) truncation on the right index despite
            // float error: step 2 is sent as 2.5 and read back as 2.
            thirdPoint.x = m_Attack + 0.5f;
        }
        else
        {
            m_Attack = (int)thirdPoint.x;
        }

        // Set before the base call, so the time is recorded even when base creation fails.
        m_LastTime = currentRealTime;

        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint, ref thirdPoint))
        {
            return false;
        }

        var vector = (secondPoint - firstPoint);
        var distance = vector.magnitude;

        // The target point is clamped to the step's travel along the requested direction. A vector
        // of 0.01 or less is replaced by a 0.01 step along the caster's forward axis so the charge
        // still has a direction.
        if (distance > 0.01)
        {
            secondPoint = firstPoint + vector / distance * Mathf.Min(distance, GetDistance());
        }
        else
        {
            secondPoint = firstPoint + m_Parent.m_Transform.forward * 0.01f;
        }

        // The buff built in ApplyParentChange is reconfigured for this step before charging, so
        // ApplyParentChange must have run first.
        m_Buff.m_HitTime = GetHitTime();
        m_Buff.m_HitTranslate = GetHitTranslate();
        m_Buff.m_Radius = GetRadius();
        m_Buff.InitCharging(firstPoint, secondPoint, m_Parent);

        // Step 0 and any index beyond 2 both use the first effect.
        switch (m_Attack)
        {
            case 2:
                m_Effect = GetAppropriatePrefab(PrefabSpellsCommon.NinjaAttack3Effect,
                    PrefabSpellsCommon.NinjaAttack3EffectEnemy);
                break;
            case 1:
                m_Effect = GetAppropriatePrefab(PrefabSpellsCommon.NinjaAttack2Effect,
                    PrefabSpellsCommon.NinjaAttack2EffectEnemy);
                break;
            default:
                m_Effect = GetAppropriatePrefab(PrefabSpellsCommon.NinjaAttack1Effect,
                    PrefabSpellsCommon.NinjaAttack1EffectEnemy);
                break;
        }

        var transform = m_Effect.transform;
        transform.SetParent(m_Parent.m_Transform);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        return true;
    }

    protected override void PlayAnimationForAttack(Vector3 lookAtPoint)
    {
        var player = this.m_Parent as GameMobBase;
        if (player != null)
        {
            player.PlaySpellAnimation(this, lookAtPoint, null, m_Attack);
        }
    }

    protected override void CheckPointsForCollision(Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged,
    float height = 0)
    {
        // Only step 1 checks collisions at height 2; other steps use 0, whatever height is passed
        // in.
        base.CheckPointsForCollision(FirstPoint, ref SecondPoint, out vectorsWereChanged, m_Attack == 1? 2f : 0);
    }

    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        // On the last step only, the deciding side replaces the damage with damage2, and the stun
        // is applied when one was built.
        if (m_Attack == m_AttacksCount - 1)
        {
            var manager = GetGameManager();
            if (manager.IsResponsibleForDecisions())
            {
                damageFromServer = m_Damage2;
            }

            if (m_Stun != null) {
                target.AddBuff(m_Stun);
            }
        }

        var effect = GetAppropriatePrefab(PrefabSpellsCommon.NinjaUltraHit,
                    PrefabSpellsCommon.NinjaUltraHitEnemy,
                    target.GetLocalPosition() + target.m_Transform.up * 1.5f,
                    target.m_Transform.localRotation
                    );

        return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace("[duration]", m_StunDuration.ToString());
        loc = loc.Replace("[count]", m_AttacksCount.ToString());
        loc = loc.Replace("[time]", m_MaxTime.ToString());
        return base.InsertParamsInLocalization(loc, player);
    }

    public int GetChargesTotal()
    {
        return m_AttacksCount;
    }

    public int GetChargesLeft()
    {
        // With count 3, two steps remain after step 0 and none after step 2.
        return GetChargesTotal() - m_Attack - 1;
    }

    public float GetChargeAllowedInterval()
    {
        return m_MaxTime;
    }

    public float GetTimeLeftForAttackBeforeCooldown()
    {
        // Goes negative once the window has passed.
        return m_MaxTime - (UnnyNet.m_LastRealtime - m_LastTime);
    }

    public float GetNormalTimeLeftForAttackBeforeCooldown()
    {
        // Fraction of the window left, 1 just after an attack and falling toward 0 as the window
        // closes.
        return GetTimeLeftForAttackBeforeCooldown() / GetChargeAllowedInterval();
    }

    public override int GetAdditionalDamage()
    {
        return m_Damage2;
    }
}
