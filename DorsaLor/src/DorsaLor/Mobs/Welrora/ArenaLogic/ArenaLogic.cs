/*
 * Shared core of every arena-mode bot logic: it owns the sensors, the spell logic and a name-keyed
 * table of strategies, one of which is current. The constructor registers the buff, random-move
 * and fight strategies. Each subclass must also register one under WaitingStrategy.Name and switch
 * to a strategy before the first update, because the death path and the parameterless
 * SwitchStrategy look that name up, and FixedUpdateObject reads the current strategy's name. Each
 * FixedUpdateObject handles death first, then refreshes vision, may divert to a nearby map buff,
 * and finally ticks the current strategy.
 */
using System.Collections.Generic;
using System.Linq;
using DorsaLor.Mobs.Welrora.Messages;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Mobs.Welrora.SpellLogic;
using DorsaLor.Mobs.Welrora.Strategy;

namespace DorsaLor.Mobs.Welrora.ArenaLogic
{
    public abstract class ArenaLogic
    {
        protected MoveSensor m_MoveSensor;
        protected IVisionSensor m_VisionSensor;
        /// <summary>
        /// Keyed by each strategy's Name. Add throws on a duplicate key, so a subclass replacing
        /// one of these three must assign through the indexer.
        /// </summary>
        protected Dictionary<string, IStrategy> m_Strategies = new Dictionary<string, IStrategy>();
        protected IStrategy m_Strategy;
        /// <summary>
        /// Read only by SwitchStrategy(true), which resumes it.
        /// </summary>
        protected IStrategy m_PrevStrategy;
        protected IBot m_Bot;
        protected SpellLogic.SpellLogic m_SpellLogic;
        protected Intellect m_Intellect;

        protected ArenaLogic(Intellect intellect, IBot bot, MoveSensor moveSensor, IVisionSensor visionSensor, SpellLogic.SpellLogic spellLogic)
        {
            m_Intellect = intellect;
            m_MoveSensor = moveSensor;
            m_VisionSensor = visionSensor;
            m_Bot = bot;
            m_SpellLogic = spellLogic;
            
            m_Strategies.Add(GetBuffStrategy.Name, new GetBuffStrategy(this));
            m_Strategies.Add(RandomGPMoveStrategy.Name, new RandomGPMoveStrategy(this));
            m_Strategies.Add(FightStrategy.Name, new FightStrategy(this));
        }

        private IStrategy GetStrategy(string name)
        {
            // Throws KeyNotFoundException when no strategy is registered under the name.
            return m_Strategies[name];
        }

        /// <summary>
        /// The outgoing strategy is remembered and completed, and the spell logic's long-term
        /// target is reset, before the new one starts. The new strategy is returned so the caller
        /// can configure it, as the buff diversion does with SetTarget.
        /// </summary>
        public IStrategy SwitchStrategy(string name)
        {
            m_PrevStrategy = m_Strategy;
            m_SpellLogic.ResetLongTermTarget(null);
            if (m_Strategy != null)
            {
                m_Strategy.Complete();
            }

            m_Strategy = GetStrategy(name);
            m_Strategy.Start();
            return m_Strategy;
        }

        /// <summary>
        /// Unlike the named overload, this neither records the outgoing strategy nor resets the
        /// spell target. With switchToPrevious, the remembered strategy is resumed rather than
        /// restarted and the waiting strategy becomes the new previous one, so m_PrevStrategy must
        /// already be set. Otherwise the waiting strategy is started.
        /// </summary>
        public IStrategy SwitchStrategy(bool switchToPrevious = false)
        {
            if (m_Strategy != null)
            {
                m_Strategy.Complete();
            }

            if (switchToPrevious)
            {
                m_Strategy = m_PrevStrategy;
                m_PrevStrategy = GetStrategy(WaitingStrategy.Name);
                m_Strategy.Resume();
            }
            else
            {
                m_Strategy = GetStrategy(WaitingStrategy.Name);
                m_Strategy.Start();
            }
            return m_Strategy;
        }

        protected BotMessageManager GetMessageManager()
        {
            return m_Bot.GetMessageManager();
        }

        public Intellect GetIntellect()
        {
            return m_Intellect;
        }

        public IVisionSensor GetVisionSensor()
        {
            return m_VisionSensor;
        }

        public MoveSensor GetMoveSensor()
        {
            return m_MoveSensor;
        }

        public SpellLogic.SpellLogic GetSpellLogic()
        {
            return m_SpellLogic;
        }

        public virtual bool ShouldStop()
        {
            return false;
        }

        public IBot GetBot()
        {
            return m_Bot;
        }

        public virtual bool FixedUpdateObject(float deltaTime)
        {
            // While dead nothing else runs: each tick resets movement, completes and restarts the
            // waiting strategy, and returns true.
            if (m_Bot.IsMeDead())
            {
                m_MoveSensor.Reset();
                SwitchStrategy();
                return true;
            }

            m_VisionSensor.FixedUpdateObject(deltaTime);
            // Divert only when a usable buff is within 8 units, the bot is not already chasing a
            // buff, and it stands on a walkable point.
            if (HasBuffBeside() && 
                !m_Strategy.GetName().Equals(GetBuffStrategy.Name) && 
                CanChangeMovementDirection())
            {
                // Takes the first buff in list order within range, not the closest, and does not
                // check Enabled or active state, hence the Enabled test below. HasBuffBeside
                // guarantees at least one buff is in range.
                MapBuff buff = GetNearestBuff();
                // A health buff is left for a visible nearby ally with lower health; any other
                // buff type is always taken.
                if (buff.Enabled && (buff.GetBuffType() != BuffType.BuffAddHP ||
                    !GetVisionSensor().HasVisibleAlliesBesideWithLowerHealth()))
                {
                    SwitchStrategy(GetBuffStrategy.Name).SetTarget(buff);
                    return true;
                }
            }

            m_Strategy.FixedUpdate(deltaTime);
            // Returns true while the strategy is still running and false once it reports
            // completion; the subclass overrides pass this through.
            if (!m_Strategy.Completed())
            {
                return true;
            }

            return false;
        }

        private MapBuff GetNearestBuff()
        {
            // An sqrMagnitude under 64 means a distance under 8 units; an offset of (6,0,5) gives
            // 36+25=61 and is in range.
            return GetBot().GetMapBuffs().First((b) => (b.GetLocalPosition() - GetBot().GetMyLocalPosition()).sqrMagnitude < 64);
        }

        private bool HasBuffBeside()
        {
            var buffs = GetBot().GetMapBuffs();
            if (buffs == null || buffs.Count == 0)
            {
                return false;
            }
            for (var i = 0; i < buffs.Count; i++)
            {
                // Disabled or inactive buffs never count as beside the bot.
                if (buffs[i].Enabled && buffs[i].IsObjectActive())
                {
                    if ((buffs[i].GetLocalPosition() - GetBot().GetMyLocalPosition()).sqrMagnitude < 64)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        protected bool CanChangeMovementDirection()
        {
            // Direction changes are allowed only from a point the move sensor reports as walkable.
            return GetMoveSensor().IsWalkablePoint(GetBot().GetMyLocalPosition());
        }
    }
}
