/*
 * Arena logic for the train mode. It wraps each Train_Cart from the shared object list as a
 * capture target and keeps the start station. It registers the train strategies and starts in the
 * waiting one. Strategies read the carts, the station, the enemy boss and the trampolines back
 * through its getters; the last two come from the vision sensor.
 */
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.SpellLogic;
using DorsaLor.Mobs.Welrora.Strategy;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.ArenaLogic
{
    public class TrainLogic : ArenaLogic
    {
        private readonly List<CapturingTarget> m_Objects;
        private readonly Train_StationStart m_Station;

        public TrainLogic(Intellect intellect, IBot bot, MoveSensor moveSensor, IVisionSensor visionSensor, SpellLogic.SpellLogic spellLogic, List<TerritoryFlag> objs, Train_StationStart station) : base(intellect, bot, moveSensor, visionSensor, spellLogic)
        {
            m_Objects = new List<CapturingTarget>();
            m_Station = station;
            
            // Objects that are not Train_Cart are skipped, so the list can end up empty.
            for (int i = 0, count = objs.Count; i < count; i++)
            {
                if (objs[i] is Train_Cart)
                {
                    m_Objects.Add(new CapturingTrainTarget(objs[i]));
                }
            }
            
            m_Strategies.Add(WaitingStrategy.Name, new WaitingTrainStrategy(this));
            m_Strategies.Add(CaptureStrategy.Name, new CaptureTrainStrategy(this));
            m_Strategies.Add(ProtectStrategy.Name, new ProtectTrainStrategy(this));
            m_Strategies.Add(TrampolineStrategy.Name, new TrampolineStrategy(this));
            m_Strategies.Add(WalkingAroundStationStrategy.Name, new WalkingAroundStationStrategy(this));

            SwitchStrategy(WaitingStrategy.Name);
        }
        
        public Train_StationStart GetStation()
        {
            return m_Station;
        }
        
        public List<CapturingTarget> GetObjects()
        {
            return m_Objects;
        }
                
        /// <summary>
        /// Needs the vision sensor given to the constructor to be a TrainVisionSensor; any other
        /// sensor makes this cast, and the one in GetTrampolines, throw.
        /// </summary>
        public Team_Boss GetEnemyBoss()
        {
            return ((TrainVisionSensor)m_VisionSensor).GetEnemyBoss();
        }

        public List<ArenaTrampoline> GetTrampolines()
        {
            return ((TrainVisionSensor)m_VisionSensor).GetTrampolines();
        }

        /// <summary>
        /// Only relays the base update's result.
        /// </summary>
        public override bool FixedUpdateObject(float deltaTime)
        {
            if (base.FixedUpdateObject(deltaTime)) return true;
            return false;
        }
    }
}
