/*
 * Arena logic for the flag mode: it keeps the caller's flag list, registers a waiting, a
 * point-protecting and a point-capturing strategy, and starts in the waiting one.
 */
using System;
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.SpellLogic;
using DorsaLor.Mobs.Welrora.Strategy;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.ArenaLogic
{
    public class TerritoryControlLogic: ArenaLogic
    {
        private readonly List<TerritoryFlag> m_Flags;

        public TerritoryControlLogic(Intellect intellect, IBot bot, MoveSensor moveSensor, IVisionSensor visionSensor, SpellLogic.SpellLogic spellLogic, List<TerritoryFlag> flags) : base(intellect, bot, moveSensor, visionSensor, spellLogic)
        {
            // Stores the caller's list itself, so flags added or removed elsewhere show up here.
            m_Flags = flags;
            
            m_Strategies.Add(WaitingStrategy.Name, new WaitingDominationStrategy(this));
            m_Strategies.Add(ProtectPointStrategy.Name, new ProtectPointStrategy(this));
            m_Strategies.Add(CapturePointStrategy.Name, new CapturePointStrategy(this));

            SwitchStrategy(WaitingStrategy.Name);
        }
        
        /// <summary>
        /// Returns true when the base update does, and also whenever the flag list is empty;
        /// otherwise false.
        /// </summary>
        public override bool FixedUpdateObject(float deltaTime)
        {
            if (base.FixedUpdateObject(deltaTime)) return true;
            
            if (m_Flags.Count == 0) 
            {
                return true; 
            }

            return false;
        }

        public List<TerritoryFlag> Flags
        {
            get { return m_Flags; }
        }
    }
}
