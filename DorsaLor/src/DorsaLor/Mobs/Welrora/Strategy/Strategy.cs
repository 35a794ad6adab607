/*
 * Base for bot strategies driven by the arena logic. It holds the target object, a completion
 * state and a time counter. It gives subclasses the logic's move sensor, spell logic, vision
 * sensor and bot, and forwards strategy switches to the logic. Its FixedUpdate, which subclasses
 * call first, advances the timer and every 0.2 s asks the move sensor whether the bot is stuck. If
 * so, it resets movement, switches to waiting and runs OnStuck or OnHardStuck, then returns true
 * so the subclass ends its tick.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Messages;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Mobs.Welrora.SpellLogic;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public abstract class Strategy : IStrategy
    {
        protected const float PRECISION = 0.01f;

        /// <summary>
        /// Time limit read by IsOvertime; subclass constructors may overwrite it.
        /// </summary>
        protected float MAX_TIME = 5f;
        /// <summary>
        /// Seconds between stuck checks in FixedUpdate, counted in m_LastStuckCheck.
        /// </summary>
        private float STUCK_CHECK = 0.2f;

        private object m_Target;

        /// <summary>
        /// Seconds since Start, accumulated in FixedUpdate.
        /// </summary>
        protected float m_Time;

        protected State m_State;
        protected readonly ArenaLogic.ArenaLogic m_Logic;
        private readonly Strategy m_Parent;

        private float m_LastStuckCheck;

        public enum State
        {
            None,
            Completed
        }

        protected Strategy(ArenaLogic.ArenaLogic logic)
        {
            this.m_Time = 0f;
            this.m_Target = null;

            this.m_Logic = logic;
        }

        public virtual void Start()
        {
            // Start clears the timer so IsOvertime counts from the beginning of the strategy;
            // Resume leaves it running.
            this.SetState(State.None);
            this.m_Time = 0f;

            if (m_Logic.GetMoveSensor() != null)
            {
                m_Logic.GetMoveSensor().Reset();
            }
        }

        public virtual void Resume()
        {
        }

        /// <summary>
        /// Only Ninja counts as melee; any hero type not listed also gives false.
        /// </summary>
        public bool IsMelee()
        {
            HeroType type = GetBot().GetHeroType();
            switch (type)
            {
                case HeroType.Archer:
                case HeroType.Cleric:
                case HeroType.Wizard:
                    return false;
                case HeroType.Ninja:
                    return true;
            }
            return false;
        }

        public virtual void SetTarget(object target)
        {
            this.m_Target = target;
        }

        public virtual bool Completed()
        {
            return this.m_State == State.Completed;
        }

        /// <summary>
        /// Unlike SetState with Completed, this doesn't reset the move sensor.
        /// </summary>
        public void Complete()
        {
            this.m_State = State.Completed;
        }

        private void SetState(State state)
        {
            m_State = state;
            if (m_State == State.Completed)
            {
                GetMoveSensor().Reset();
            }
        }

        protected MoveSensor GetMoveSensor()
        {
            return this.m_Logic.GetMoveSensor();
        }

        protected SpellLogic.SpellLogic GetSpellLogic()
        {
            return this.m_Logic.GetSpellLogic();
        }

        protected IVisionSensor GetVisionSensor()
        {
            return this.m_Logic.GetVisionSensor();
        }

        protected BotMessageManager GetMessageManager()
        {
            return GetBot().GetMessageManager();
        }

        protected IStrategy SwitchStrategy(bool switchToPrevious = false)
        {
            return this.m_Logic.SwitchStrategy(switchToPrevious);
        }

        protected IStrategy SwitchStrategy(string name)
        {
            return this.m_Logic.SwitchStrategy(name);
        }

        protected IBot GetBot()
        {
            return m_Logic.GetBot();
        }

        protected virtual void OnStuck()
        {

        }

        /// <summary>
        /// Queues the return-to-ship spell when the spell logic has it. Otherwise it queues a
        /// teleport to a point 10 units ahead along the bot's forward direction. With neither
        /// spell, nothing happens.
        /// </summary>
        protected virtual void OnHardStuck()
        {
            SpellReturnToShip returnToShip = GetSpellLogic().GetSpell(SpellType.ReturnToTheShip) as SpellReturnToShip;
            if (returnToShip != null)
            {
                GetSpellLogic().AddSpell(returnToShip);
            }
            else
            {
                SpellTeleport teleportSpell = GetSpellLogic().GetSpell(SpellType.Teleport) as SpellTeleport;
                if (teleportSpell != null)
                {
                    System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object>();
                    args.Add("target", GetBot().GetMyLocalPosition() + GetBot().GetTransform().forward.normalized * 10f);
                    GetSpellLogic().AddSpell(teleportSpell, args);
                }
            }
        }

        public virtual bool FixedUpdate(float delta)
        {
            if (GetBot() == null)
            {
                // Returning true without a bot makes subclasses end their tick early.
                return true;
            }

            m_Time += delta;
            m_LastStuckCheck += delta;
            if (m_LastStuckCheck > this.STUCK_CHECK)
            {
                // The elapsed interval is passed to IsStuck before the counter is cleared, e.g.
                // 0.22 s when a tick lands just past the 0.2 s threshold.
                float m_LastStuckCheckTemp = m_LastStuckCheck;
                m_LastStuckCheck = 0f;
                if (GetMoveSensor().IsStuck(m_LastStuckCheckTemp))
                {
                    GetMoveSensor().Reset();
                    // The switch to waiting is requested before either stuck hook runs.
                    SwitchStrategy(WaitingStrategy.Name);

                    if (GetMoveSensor().IsHardStuck())
                    {
                        OnHardStuck();
                        return true;
                    }

                    OnStuck();
                    return true;
                }
            }

            return false;
        }

        protected virtual bool ShouldReset()
        {
            return false;
        }

        public virtual bool IsOvertime()
        {
            return m_Time >= MAX_TIME;
        }

        public object GetTarget()
        {
            return m_Target;
        }

        public abstract string GetName();
    }
}
