/*
 * Decides when and how a bot casts spells, with FixedUpdate as the per-step entry point. Each step
 * it advances two timers, finishes a prepared cast or ends an after-cast pause, and drops a dead
 * or hidden target. It then stops early for channeling, a bot that cannot use abilities, or a
 * failed CanCast. Otherwise it runs at most one queued special spell (resurrection, return to
 * ship, teleport), or eats when there is no target and health is low. Subclasses cast through
 * CastSpell, which fires at once or, with a rating-based probability, moves State to Preparing so
 * the cast lands after a random delay and is followed by an Aftercast pause.
 */
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.Sensor;
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.SpellLogic
{
    public class SpellLogic
    {
        /// <summary>
        /// Probability that a cast goes through the Preparing and Aftercast phases instead of
        /// firing immediately; set once in the constructor from the bot's rating.
        /// </summary>
        private readonly float m_Chanse;

        private readonly IMoveSensor m_MoveSensor;
        private readonly IVisionSensor m_VisionSensor;
        protected readonly IBot m_Bot;
        private readonly Intellect m_Intellect;
        /// <summary>
        /// Searched by spell type through SpellHelper for channeling checks, food and GetSpell
        /// lookups.
        /// </summary>
        private readonly List<ElementBase> m_Spells;

        /// <summary>
        /// None means ready to cast. Preparing waits m_PreparationTime before CastPreparedSpell.
        /// Aftercast waits m_AfterCastTime before returning to None.
        /// </summary>
        protected enum CastState
        {
            None,
            Preparing,
            Aftercast
        }

        /// <summary>
        /// FIFO of special spells with their metadata. FixedUpdate dequeues at most one per step,
        /// and only when CanCast holds.
        /// </summary>
        private Queue<SpellMeta> m_SpellQueue = new Queue<SpellMeta>(); 

        protected SpellLogic(IBot bot, IMoveSensor moveSensor, IVisionSensor visionSensor, Intellect intellect, List<ElementBase> spells)
        {
            m_MoveSensor = moveSensor;
            m_VisionSensor = visionSensor;
            m_Bot = bot;
            m_Intellect = intellect;
            m_Spells = spells;
            // Falls as the rating rises: rating 0 gives 0.9, 400 gives 0.45, and 1200 gives 0.225.
            // Rating −200 gives 1.8, which is clamped to 1. Below −400 the value is negative and
            // is clamped to 0.
            m_Chanse = Mathf.Clamp(1f/(1f + m_Bot.GetRating()/400f)*0.9f, 0f, 1f);
        }
        
        /// <summary>
        /// Queues the spell with an empty metadata dictionary, which suits ReturnToTheShip because
        /// it reads no meta. Returns this so calls can be chained.
        /// </summary>
        public SpellLogic AddSpell(ActiveSpell spell)
        {
            m_SpellQueue.Enqueue(new SpellMeta(spell));
            return this;
        }

        /// <summary>
        /// Resurrection reads the "ally" entry as a GamePlayer, and Teleport reads "target" as a
        /// Vector3.
        /// </summary>
        public SpellLogic AddSpell(ActiveSpell spell, Dictionary<string, object> metas)
        {
            m_SpellQueue.Enqueue(new SpellMeta(spell, metas));
            return this;
        }

        public SpellLogic ClearQueue()
        {
            m_SpellQueue.Clear();
            return this;
        }

        /// <summary>
        /// Returns true when this step is used up or blocked: bot dead, channeling, abilities
        /// unavailable, CanCast false, a resurrection handled, or no target. Returns false only
        /// when a cast is allowed and a target exists.
        /// </summary>
        public virtual bool FixedUpdate(float deltaTime)
        {
            // A dead bot zeroes both timers and returns State to None; the queue and the prepared
            // spell are kept.
            if (m_Bot.IsMeDead())
            {
                Reset();
                return true;
            }
            // Both timers run in every state and are zeroed only when their phase begins.
            m_CurrentPreparationTime += deltaTime;
            m_CurrentAfterCastTime += deltaTime;
            // The preparation check runs first, so when the after-cast delay rolls 0 the same step
            // goes Preparing → Aftercast → None.
            if (State == CastState.Preparing && m_CurrentPreparationTime >= m_PreparationTime)
            {
                CastPreparedSpell();
            }
            if (State == CastState.Aftercast && m_CurrentAfterCastTime >= m_AfterCastTime)
            {
                State = CastState.None;
            }
            // Clearing the target here makes CastPreparedSpell skip casting, but it still enters
            // Aftercast.
            if (m_Target != null)
            {
                if (m_Target.IsDead() || !m_Target.IsVisible())
                {
                    m_Target = null;
                }
            }
            // The long-term target wins; otherwise the nearest enemy, preferring players.
            BaseObject target = GetTarget() ?? GetVisionSensor().GetNearestEnemyPrioritizePlayers();
            if (target != null && UsingChannelingSpell(target))
            {
                return true;
            }
            if (UsingChannelingSpell())
            {
                return true;
            }
            if (!m_Bot.CanIUseAbility())
            {
                return true;
            }
            if (CanCast())
            {
                if (m_SpellQueue.Count > 0)
                {
                    // The entry is removed before any checks, so a resurrection with the ally out
                    // of range is dropped, not retried.
                    SpellMeta spellMeta = m_SpellQueue.Dequeue();
                    switch (spellMeta.GetSpell().m_SpellType)
                    {
                        case SpellType.Resurrection:
                            object target1 = spellMeta.GetMeta("ally");
                            if (target1 == null)
                            {
                                Debug.LogError("Resurrection: no target o_O");
                            }
                            else
                            {
                                var spell = (SpellResurrection)spellMeta.GetSpell();
                                var ally = (GamePlayer)target1;
                                var allyPos = ally.GetLocalPosition();
                                // Compares squared distances against the squared radius, so no
                                // square root is needed.
                                if ((allyPos - GetBot().GetMyLocalPosition()).sqrMagnitude <= spell.GetRadiusSqr())
                                {
                                    spell.CreateSpell(allyPos, true);
                                }
                                // A resurrection with its "ally" entry present ends the step here
                                // whether or not it was cast. The other cases fall through to the
                                // target check below.
                                return true;
                            }
                            break;
                        case SpellType.ReturnToTheShip:
                            var spell1 = (SpellReturnToShip)spellMeta.GetSpell();
                            spell1.CreateSpell(GetBot().GetMyLocalPosition(), true);
                            break;
                        case SpellType.Teleport:
                            var spell2 = (SpellTeleport) spellMeta.GetSpell();
                            object target2 = spellMeta.GetMeta("target");
                            if (target2 == null)
                            {
                                Debug.LogError("SpellTeleport: no target o_O");
                            }
                            else
                            {
                                spell2.CreateSpell((Vector3)target2, true);
                            }
                            break;
                        default:
                            break;
                    }
                }
                // With no target, this branch always returns true, and this is the only place food
                // is considered.
                if (target == null)
                {
                    //смотрим, не надо ли кушать до начала боя
                    if (m_Bot.GetHealth()/m_Bot.GetMaxHealth() <= HP_FOOD_CHECK)
                    {
                        ElementBase food = SpellHelper.GetSpell(GetSpells(), SpellType.Food);
                        if (food != null && food.IsSpellReady())
                        {
                            // Food goes through CastSpell, so it can also wait through a
                            // preparation delay.
                            CastSpell(food, m_Bot as BaseObject);
                        }
                    }
                    return true;
                }
            }
            else
            {
                return true;
            }
            // Reached only when CanCast held and a target exists, so callers may pick an attack.
            return false;
        }

        /// <summary>
        /// Leaves the queue, the prepared spell and the targets untouched.
        /// </summary>
        public void Reset()
        {
            m_CurrentAfterCastTime = 0f;
            m_CurrentPreparationTime = 0f;
            State = CastState.None;
        }

        public void SetLongTermTarget(BaseObject target)
        {
            m_LongTarget = target;
        }

        public void ResetLongTermTarget(BaseObject target)
        {
            m_LongTarget = null;
        }

        public BaseObject GetTarget()
        {
            return m_LongTarget;
        }

        /// <summary>
        /// Smart and Genius never pause. Otherwise the pause probability is 1 − rating / default:
        /// at half the default rating it is 0.5, and at or above the default it is 0.
        /// </summary>
        private bool ShouldStopOnCast()
        {
            switch (m_Intellect)
            {
                case Intellect.Smart:
                case Intellect.Genius:
                    return false;
                default:
                    float rating = m_Bot.GetRating();
                    var increase = 1 - rating / CommonParameters.GetBotsInfo().GetDefaultCS();
                    if (increase <= 0) return false;

                    return (Random.Range(0f, 1f) <= increase);
            }
        }

        /// <summary>
        /// A uniform fraction of the default delay; with a default of 2 the result lies between 0
        /// and 2.
        /// </summary>
        private float GetStopDuration()
        {
            return CommonParameters.GetBotsInfo().GetDefaultDelay()*Random.Range(0f, 1f);
        }
        
        /// <summary>
        /// Rolls ShouldStopOnCast again on each call, so the preparation delay and the after-cast
        /// delay are decided independently.
        /// </summary>
        private float GetPreparationTime()
        {
            if (!ShouldStopOnCast())
            {
                return 0f;
            }
            return GetStopDuration();
        }

        private float GetAfterCastDelay()
        {
            if (!ShouldStopOnCast())
            {
                return 0f;
            }
            return GetStopDuration();
        }

        /// <summary>
        /// True while a cast is being prepared or any channeling spell is active.
        /// </summary>
        public bool ShouldStop()
        {
            return State == CastState.Preparing || UsingChannelingSpell();
        }

        protected CastState State { get; private set; }

        private float m_PreparationTime;
        private float m_CurrentPreparationTime;
        private float m_AfterCastTime;
        private float m_CurrentAfterCastTime;

        /// <summary>
        /// Overridable hook given the current enemy; the base version only reports a resurrection
        /// in progress.
        /// </summary>
        protected virtual bool UsingChannelingSpell(BaseObject nearestEnemy)
        {
            var spell = SpellHelper.GetSpell(GetSpells(), SpellType.Resurrection) as SpellResurrection;
            if (spell != null && spell.IsCasting())
            {
                return true;
            }
            return false;
        }

        public ElementBase GetSpell(SpellType type)
        {
            return SpellHelper.GetSpell(GetSpells(), type);
        }

        /// <summary>
        /// True if food, return to ship or teleport is active, or a resurrection is casting.
        /// </summary>
        protected bool UsingChannelingSpell()
        {
            var spell = SpellHelper.GetSpell(GetSpells(), SpellType.Food) as SpellTiming;
            if (spell != null && spell.IsActive())
            {
                return true;
            }
            var spell2 = SpellHelper.GetSpell(GetSpells(), SpellType.ReturnToTheShip) as SpellReturnToShip;
            if (spell2 != null && spell2.IsActive())
            {
                return true;
            }
            var spell3 = SpellHelper.GetSpell(GetSpells(), SpellType.Teleport) as SpellTeleport;
            if (spell3 != null && spell3.IsActive())
            {
                return true;
            }
            var spell4 = SpellHelper.GetSpell(GetSpells(), SpellType.Resurrection) as SpellResurrection;
            if (spell4 != null && spell4.IsCasting())
            {
                return true;
            }
            return false;
        }

        private ElementBase m_PreparedSpell;
        private ElementBase m_AdditionalSpell;
        private BaseObject m_LongTarget;
        private BaseObject m_Target;

        /// <summary>
        /// Runs once the preparation time has elapsed. Each spell is cast only if the target
        /// survived, and Aftercast always starts with a freshly rolled delay.
        /// </summary>
        private void CastPreparedSpell()
        {
            if (m_PreparedSpell != null)
            {
                if (m_Target != null)
                {
                    m_PreparedSpell.CastSpell(m_Target, GetIntellect());
                }
            }
            if (m_AdditionalSpell != null)
            {
                if (m_Target != null)
                {
                    m_AdditionalSpell.CastSpell(m_Target, GetIntellect());
                }
            }
            m_CurrentAfterCastTime = 0f;
            State = CastState.Aftercast;
            m_AfterCastTime = GetAfterCastDelay();
        }

        /// <summary>
        /// Fraction of max health at or below which the bot eats when no target is present.
        /// </summary>
        private static float HP_FOOD_CHECK = 0.5f;

        /// <summary>
        /// Clears any additional spell left from the two-spell overload so it is not cast with this
        /// one. A roll at or below m_Chanse (0.45 at rating 400) defers the cast; any other roll
        /// casts now.
        /// </summary>
        protected void CastSpell(ElementBase spell, BaseObject target)
        {
            m_AdditionalSpell = null;
            float chance = Random.Range(0f, 1f);
            if (chance <= m_Chanse)
            {
                m_PreparedSpell = spell;
                m_Target = target;
                m_CurrentPreparationTime = 0f;
                State = CastState.Preparing;
                // A delay of 0 still defers the cast to the next FixedUpdate, where the elapsed
                // timer is at least 0.
                m_PreparationTime = GetPreparationTime();
            }
            else
            {
                spell.CastSpell(target, GetIntellect());
            }
        }

        /// <summary>
        /// Same deferral as the single-spell overload; the additional spell may be null and is cast
        /// after the main one.
        /// </summary>
        protected void CastSpell(ElementBase spell, ElementBase additionalSpell, BaseObject target)
        {
            float chance = Random.Range(0f, 1f);
            if (chance <= m_Chanse)
            {
                m_PreparedSpell = spell;
                m_AdditionalSpell = additionalSpell;
                m_Target = target;
                m_CurrentPreparationTime = 0f;
                m_PreparationTime = GetPreparationTime();
                State = CastState.Preparing;
            }
            else
            {
                spell.CastSpell(target, GetIntellect());
                if (additionalSpell != null)
                {
                    additionalSpell.CastSpell(target, GetIntellect());
                }
            }
        }

        /// <summary>
        /// A target with a resurrection in progress blocks the cast. Otherwise a cast needs no phase
        /// running, the global cooldown reached, and no channeling.
        /// </summary>
        public bool CanCast()
        {
            // Resolves the target the same way FixedUpdate does.
            BaseObject target = GetTarget() ?? GetVisionSensor().GetNearestEnemyPrioritizePlayers();
            if (target != null && UsingChannelingSpell(target))
            {
                return false;
            }
            return State == CastState.None 
                   && GetBot().GetCurrentCooldown() >= GetBot().GetGlobalCooldown()
                   && !UsingChannelingSpell();
        }

        protected IVisionSensor GetVisionSensor()
        {
            return m_VisionSensor;
        }

        protected IMoveSensor GetMoveSensor()
        {
            return m_MoveSensor;
        }

        protected IBot GetBot()
        {
            return m_Bot;
        }

        protected Intellect GetIntellect()
        {
            return m_Intellect;
        }

        protected List<ElementBase> GetSpells()
        {
            return m_Spells;
        }
    }
}
