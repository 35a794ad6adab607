/*
 * Implements a dash-and-strike attack: the caster moves to a point beside a target, then lands
 * four timed hits on the enemies gathered around the target point. IsSpellInstantiationAppropriate
 * checks range and, on the deciding side, snaps the points to the nearest reachable enemy.
 * CreateSpellFromServer enters the Moving state and UpdateSpell moves the caster. On arrival the
 * deciding side picks targets, while other sides receive them through CustomMessageReceived.
 * Targets get a stun and a damage-immunity debuff. The caster is kept immune and stunned during
 * Attacking until the animation time runs out or no target is left.
 */
using SimpleJSONExt;
using System.Collections.Generic;
using UnityEngine;

public class SpellJudgment : ActiveSpell
{
    

    /// <summary>
    /// The order matters: IsCasting compares with &gt;=, so Moving, WaitingToAttack and Attacking
    /// all count as casting.
    /// </summary>
    private enum State { None, Moving, WaitingToAttack, Attacking };
    public const float JudgementFinalAnimationTime = 1.2f;

    private const float Animation_Preparation_Duration = 1.5f;

    private const float Animation_Hit_Duration = 1.7505001f;

    private const float Animation_End_Duration = 1.1505f;

    private const int Frames_Hit = 35;
    private const int HitFrame_First = 7;
    private const int HitFrame_Second = 19;
    private const int HitFrame_Third = 27;
    private const int Frames_End = 24;
    private const int HitFrame_Fours = 5;

    /// <summary>
    /// Hit moments in seconds after attacking starts. The first three fall inside the hit animation
    /// after the 1.5 s preparation: 7 * 1.7505 / 35 + 1.5 = 1.85, then about 2.45 and 2.85. The
    /// fourth is frame 5 of the end animation: 5 * 1.1505 / 24 + 1.5 + 1.7505 ≈ 3.49.
    /// </summary>
    private readonly float[] HitsTimes = new float[]{
        HitFrame_First * Animation_Hit_Duration / Frames_Hit + Animation_Preparation_Duration
        , HitFrame_Second * Animation_Hit_Duration / Frames_Hit + Animation_Preparation_Duration
        , HitFrame_Third * Animation_Hit_Duration / Frames_Hit + Animation_Preparation_Duration
        , HitFrame_Fours * Animation_End_Duration / Frames_End + Animation_Preparation_Duration + Animation_Hit_Duration
        };

    private const int HitsCount = 4;
    /// <summary>
    /// 1.5 + 1.7505 + 1.1505 = 4.401 s; UpdateSpell ends the attack once this much time has passed.
    /// </summary>
    public const float TotalAnimationDuration = Animation_Preparation_Duration + Animation_Hit_Duration + Animation_End_Duration;

    /// <summary>
    /// The fourth hit time plus the final animation, about 3.49 + 1.2 = 4.69 s, used as the stun
    /// length on victims.
    /// </summary>
    private const float TotalAnimationDurationVictim = HitFrame_Fours * Animation_End_Duration / Frames_End + Animation_Preparation_Duration + Animation_Hit_Duration + JudgementFinalAnimationTime;

    private const float LookingForEnemyRadius = 3;
    private const float AttackDistance = 1f;

    private float m_Radius;
    private float m_Distance;
    private float m_Velocity;

    private DebuffJudgmentStun m_Buff;
    private DebuffImmuneAcceptDamage m_BuffImmune;

    /// <summary>
    /// The squared range lets the range check compare squared magnitudes without taking a square
    /// root.
    /// </summary>
    private float m_DistanceSqr;

    private List<BaseObject> m_TargetsToAttack = new List<BaseObject>();

    private float m_Time;

    private int m_CurrentHit;

    private State m_State = State.None;

    private NinjaAnimation m_NinjaAnimator;

    private Vector3 m_TargetPoint;
    private Vector3 m_MovePoint;

    public SpellJudgment(JSONClass json, JSONClass baseJson) : base(json, baseJson)
    {
        m_Distance = GetValueForKey("distance", json, baseJson).AsFloat;
        m_Velocity = GetValueForKey("velocity", json, baseJson).AsFloat;
        m_Radius = GetValueForKey("radius", json, baseJson).AsFloat;

        m_DamageType = DamageType.Physic;

        m_DistanceSqr = m_Distance * m_Distance;
        // Each cast lands four hits, so the listed full damage is four times the per-hit damage.
        _FullDamage = m_Damage*HitsCount;
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();

        m_Buff = new DebuffJudgmentStun(TotalAnimationDurationVictim);
        m_Buff.m_ParentSpell = this;

        // Immunity on victims lasts 0.1 s less than the whole animation, 4.301 s.
        m_BuffImmune = new DebuffImmuneAcceptDamage(TotalAnimationDuration - 0.1f);
        m_BuffImmune.m_ParentSpell = this;

        // The parent must be a GameMobBase, or this member access throws; the animator stays null
        // if the mob's animation is not a NinjaAnimation.
        m_NinjaAnimator = (m_Parent as GameMobBase).m_MobAnimation as NinjaAnimation;
    }

    public bool IsCasting()
    {
        return m_State >= State.Moving;
    }

    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        vectorsWereChanged = false;

        // Range is measured between the two requested points, not from the caster's position.
        if (Vector3.SqrMagnitude(FirstPoint - SecondPoint) > m_DistanceSqr)
        {
            return BaseObject.ErrorType.SecondPointToFar;
        }

        var manager = GetGameManager();
        if (manager.IsResponsibleForDecisions())
        {
            // Only the deciding side searches, looking for the closest enemy mob within 3 units of
            // the requested target point.
            var closest = SpellCastArea.GetClosestEnemyMobInRadius(m_Parent, SecondPoint, LookingForEnemyRadius);

            if (closest == null)
            {
                return BaseObject.ErrorType.NoTargetFound;
            }

            // Lifts the sweep start along the caster's up axis by the 1.5 constant, so the sweep
            // runs above the caster's feet.
            var height = m_Parent.m_Transform.up * Animation_Preparation_Duration;
            {
                var managerTransform = manager.m_Transform;
                var origin = m_Parent.GetLocalPosition() + managerTransform.localPosition;
                var direction = closest.GetLocalPosition() - m_Parent.GetLocalPosition();
                var distance = direction.magnitude;
                direction.Normalize();
                RaycastHit hit;
                // A sphere of radius 0.7 is swept from the caster toward the enemy over exactly
                // their distance; any hit on the charge collision layers counts as a blocked path
                // and the cast is refused as TargetIsTooFar.
                if (!Physics.SphereCast(origin + height, 0.7f, direction, out hit, distance,
                        CollidersLayerHelper.GetChargeCollisionLayerMask(m_Parent.mobTag)))
                {
                    // With a clear path the points are rewritten: the target point becomes the
                    // enemy, and the move point stops 1 unit short along the approach. For
                    // example, an enemy at (5,0,0) approached from the origin gives a move point
                    // of (4,0,0).
                    vectorsWereChanged = true;
                    SecondPoint = closest.GetLocalPosition();
                    FirstPoint = SecondPoint - direction * AttackDistance;
                    return BaseObject.ErrorType.None;
                }
            }
            return BaseObject.ErrorType.TargetIsTooFar;
        }

        // Non-deciding sides accept the points as given.
        return BaseObject.ErrorType.None;
    }

    public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
        {
            return false;
        }

        m_State = State.Moving;
        m_MovePoint = firstPoint;
        m_TargetPoint = secondPoint;

        // Targets from an earlier cast are dropped here, before Moving can reach target selection.
        m_TargetsToAttack.Clear();

        return true;
    }

    public override void CustomMessageReceived(params object[] arg)
    {
        base.CustomMessageReceived(arg);

        // Message layout read here: arg[1] is the id count and arg[2] through arg[count+1] are mob
        // ids.
        var count = (int)arg[1];

        // A single id equal to the caster's own instance id signals a cancelled attack rather than
        // a target list.
        if (count == 1 
            && (ushort)arg[2] == m_Parent.m_InstanceId)
        {
            CancelAttack();
        }
        else
        {
            for (int i = 2; i <= count + 1; i++)
            {
                var obj = GetGameManager().GetMobById((ushort)arg[i]);

                // Ids that no longer resolve to a mob are skipped; if none resolve, the empty list
                // ends the attack on the next Attacking update.
                if (obj != null)
                {
                    AddTarget(obj);
                }
            }

            StartAttacking();
        }
    }

    private void StartAttacking()
    {
        m_State = State.Attacking;
        m_CurrentHit = 0;
        m_Time = 0;

        // AddImmune here pairs with RemoveImmune in StopAttack.
        m_Parent.AddImmune();
        m_NinjaAnimator.StartJudgement();
    }

    private void StopAttack()
    {
        m_State = State.None;
        m_Parent.RemoveImmune();
    }

    private void CancelAttack()
    {
        m_State = State.None;
        m_NinjaAnimator.StopSpellAnimation(m_SpellType);
    }

    private void AddTarget(BaseObject target)
    {
        // The shared buff templates are added; UpdateSpell later uses GetBuff(m_Buff) to check
        // whether the stun is still on the target.
        target.AddBuff(m_Buff);
        target.AddBuff(m_BuffImmune);
        m_TargetsToAttack.Add(target);
    }

    protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        var prefab = GetAppropriatePrefab(PrefabSpellsCommon.NinjaHitEffectJudgment, PrefabSpellsCommon.NinjaHitEffectJudgmentEnemy);

        var prefabTransform = prefab.transform;
        // The hit effect goes to the target's hips child when one is found, falling back to the
        // target's own position.
        var shoulder = PrefabManager.FindChild(target.m_Transform, PrefabManager.Hips);

        prefabTransform.localPosition = shoulder != null ? shoulder.position : target.GetLocalPosition();
        prefabTransform.localRotation = target.m_Transform.localRotation;

        return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
    }

    public override void UpdateSpell(float deltaTime)
    {
        base.UpdateSpell(deltaTime);

        switch (m_State)
        {
            case State.Attacking:
                {
                    if (m_Parent.IsDead())
                    {
                        StopAttack();
                        break;
                    }

                    m_Time += deltaTime;
                    // Reapplied every frame so the caster stays immune and stunned throughout the
                    // attack.
                    m_Parent.ImmuneObject();
                    m_Parent.StunObject();

                    if (GetGameManager().IsResponsibleForDecisions())
                    {
                        // At most one hit fires per update, even if a long frame passes several
                        // hit times; the remaining hits follow on later frames.
                        if (m_CurrentHit < HitsCount && m_Time >= HitsTimes[m_CurrentHit])
                        {
                            // Backwards iteration lets RemoveAt drop targets that lost the stun or
                            // died without skipping the next entry.
                            for (int i = m_TargetsToAttack.Count - 1; i >= 0; i--)
                            {
                                if (m_TargetsToAttack[i].GetBuff(m_Buff) == null || m_TargetsToAttack[i].IsDead())
                                {
                                    m_TargetsToAttack.RemoveAt(i);
                                    continue;
                                }

                                ApplyEffectOnTargetEnemy(m_TargetsToAttack[i]);
                            }
                            m_CurrentHit++;

                        }
                    }

                    // Ends after 4.401 s or as soon as no target remains; on non-deciding sides
                    // the list only holds targets taken from the message.
                    if (m_Time >= TotalAnimationDuration || m_TargetsToAttack.Count == 0)
                    {
                        StopAttack();
                    }
                }
                break;
            case State.Moving:
                {
                    if (m_Parent.IsDead())
                    {
                        StopAttack();
                        break;
                    }

                    // The step is velocity times frame time: at velocity 10 and 0.02 s the caster
                    // moves 0.2 units, which on a 2-unit gap is 10% of the vector.
                    var vector = m_MovePoint - m_Parent.GetLocalPosition();

                    var distance = vector.magnitude;

                    var offset = m_Velocity * deltaTime;

                    // Arrival happens when the step covers the remaining gap. A zero gap with a
                    // non-negative step also lands here, so the division below never divides by
                    // zero.
                    if (offset >= distance)
                    {
                        m_Parent.SetLocalPosition(m_MovePoint);
                        m_State = State.WaitingToAttack;

                        if (GetGameManager().IsResponsibleForDecisions())
                        {
                            // Only the deciding side gathers mobs within m_Radius of the target
                            // point. No mobs cancels the attack; otherwise the mobs become targets
                            // and attacking begins.
                            var objs = SpellCastArea.CastSpellAreaAtPointOnlyMobs_Get(this, m_TargetPoint, m_Radius);
                            if (objs.Count == 0)
                            {
                                CancelAttack();
                            }
                            else
                            {
                                for (int i = 0; i < objs.Count; i++)
                                {
                                    AddTarget(objs[i]);
                                }

                                StartAttacking();
                            }
                        }
                    }
                    else
                    {
                        m_Parent.SetLocalPosition(m_Parent.GetLocalPosition() + vector * (offset / distance));
                    }

                    m_Parent.FastMoving(m_Velocity);
                }
                break;
        }
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace("[count]", HitsCount.ToString());
        return loc.Replace("[damage]", _FullDamage.ToString());
    }
}
