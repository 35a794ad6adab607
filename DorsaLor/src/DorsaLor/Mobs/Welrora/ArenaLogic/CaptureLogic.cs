/*
 * ArenaLogic for flag arenas: it wraps the given flags as capture targets and exposes the bot's
 * own flag and the enemy flag. It registers waiting, capture, protect, take-away and bring-to-base
 * strategies and starts in waiting.
 */
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.Messages;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Mobs.Welrora.SpellLogic;
using DorsaLor.Mobs.Welrora.Strategy;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.ArenaLogic
{
    public class CaptureLogic : ArenaLogic
    {
        private readonly CapturingTarget m_EnemyFlag;
        private readonly CapturingTarget m_MyFlag;
        private readonly List<CapturingTarget> m_Objects;

        public CaptureLogic(Intellect intellect, IBot bot, MoveSensor moveSensor, IVisionSensor visionSensor, SpellLogic.SpellLogic spellLogic, List<ArenaFlag> flags) : base(intellect, bot, moveSensor, visionSensor, spellLogic)
        {
            // The enemy flag is the first whose tag differs from the bot's tag, and the own flag
            // is the first that matches. List.Find yields null when nothing matches, so the
            // wrapper then holds null.
            m_EnemyFlag = new CapturingArenaFlagTarget(flags.Find(f => (f.m_FlagTag != m_Bot.GetMobTag())));
            m_MyFlag = new CapturingArenaFlagTarget(flags.Find(f => f.m_FlagTag == m_Bot.GetMobTag()));
            m_Objects = new List<CapturingTarget>();
            for (int i = 0, size = flags.Count; i < size; i++)
            {
                m_Objects.Add(new CapturingArenaFlagTarget(flags[i]));
            }

            m_Strategies.Add(WaitingStrategy.Name, new WaitingFlagStrategy(this));
            m_Strategies.Add(CaptureStrategy.Name, new CaptureFlagStrategy(this));
            m_Strategies.Add(ProtectFlagStrategy.Name, new ProtectFlagStrategy(this));
            m_Strategies.Add(TakeAwayFlagStrategy.Name, new TakeAwayFlagStrategy(this));
            m_Strategies.Add(BringEnemyFlagToBaseStrategy.Name, new BringEnemyFlagToBaseStrategy(this));

            // Starting a strategy here lets the base update read the current strategy's name from
            // the first tick.
            SwitchStrategy(WaitingStrategy.Name);
        }

        public override bool FixedUpdateObject(float deltaTime)
        {
            if (base.FixedUpdateObject(deltaTime))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both properties return the same wrapper instance on every read, created once in the
        /// constructor.
        /// </summary>
        public CapturingTarget EnemyFlag => m_EnemyFlag;

        public CapturingTarget MyFlag => m_MyFlag;
    }
}
