/*
 * Sets up a bot's arena logic for the mode whose buildings are MOBA_Tower and MOBA_Base. From the
 * shared object list it keeps only goblin bases, each wrapped as a capture target. It sorts tower
 * and base buildings into the bot's own side and the enemy side by mob tag. It then registers the
 * strategies it can switch between and starts in the waiting one. Strategies get this instance and
 * read its state back through GetObjects, GetMyTowers, GetEnemyTowers and GetNearestVisibleTower;
 * the lists are filled once, in the constructor.
 */
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.SpellLogic;
using DorsaLor.Mobs.Welrora.Strategy;
using DorsaLor.Mobs.Welrora.Sensor;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using UnityEngine;


namespace DorsaLor.Mobs.Welrora.ArenaLogic
{
    public class MobaLogic : ArenaLogic
    {
        /// <summary>
        /// Capture targets built from the goblin bases in the constructor; other flag types passed
        /// in are left out.
        /// </summary>
        private readonly List<CapturingTarget> m_Objects;
        /// <summary>
        /// Filled once from the buildings dictionary; tower and base buildings both land in these
        /// two lists, split by comparing their mob tag with the bot's own.
        /// </summary>
        private readonly List<MOBA_Tower> m_EnemyTowers;
        private readonly List<MOBA_Tower> m_MyTowers;

        public MobaLogic(Intellect intellect, IBot bot, MoveSensor moveSensor, IVisionSensor visionSensor, SpellLogic.SpellLogic spellLogic, List<TerritoryFlag> objs, Dictionary<ushort, BuildingBase> buildings, bool tutorial) : base(intellect, bot, moveSensor, visionSensor, spellLogic)
        {
            m_Objects = new List<CapturingTarget>();
            m_EnemyTowers = new List<MOBA_Tower>();
            m_MyTowers = new List<MOBA_Tower>();
            
            // Keeps only entries that are MOBA_GoblinBase, so this list can end up empty.
            for (int i = 0, count = objs.Count; i < count; i++)
            {
                if (objs[i]  is MOBA_GoblinBase)
                {
                    m_Objects.Add(new CapturingGoblinHouseTarget(objs[i]));
                }
            }
            
            foreach (var building in buildings)
            {
                switch (building.Value.m_BuildingType)
                {
                    // Base buildings are cast to MOBA_Tower just like towers, so every building of
                    // either type must be a MOBA_Tower instance or the cast throws.
                    case BuildingType.MOBA_Tower:
                    case BuildingType.MOBA_Base:
                        // An equal tag means the bot's side; every other tag counts as enemy, not
                        // just one opposing tag.
                        if (building.Value.mobTag == GetBot().GetMobTag())
                        {
                            m_MyTowers.Add((MOBA_Tower) building.Value);
                        }
                        else
                        {
                            m_EnemyTowers.Add((MOBA_Tower) building.Value);
                        }       
                        break;
                }
            }

            // Each strategy is stored under its name key, which SwitchStrategy is given later; the
            // capture key maps to the house variant.
            m_Strategies.Add(CaptureStrategy.Name, new CaptureHouseStrategy(this));
            m_Strategies.Add(ProtectStrategy.Name, new ProtectStrategy(this));
            m_Strategies.Add(FollowGoblinStrategy.Name, new FollowGoblinStrategy(this));
            m_Strategies.Add(RunAwayFromTurretStrategy.Name, new RunAwayFromTurretStrategy(this));
            m_Strategies.Add(AttackTowerStrategy.Name, new AttackTowerStrategy(this));
            m_Strategies.Add(WalkingAroundBuildingStrategy.Name, new WalkingAroundBuildingStrategy(this));
            m_Strategies.Add(WaitingGoblinStrategy.Name, new WaitingGoblinStrategy(this));

            // Both waiting variants go under the same WaitingStrategy.Name key, so the tutorial
            // flag decides which one the switch below starts.
            if (tutorial)
            {
                m_Strategies.Add(WaitingStrategy.Name, new WaitingMobaTutorialStrategy(this));
            }
            else
            {
                m_Strategies.Add(WaitingStrategy.Name, new WaitingMobaStrategy(this));
            }

            SwitchStrategy(WaitingStrategy.Name);
        }

        /// <summary>
        /// Outside the tutorial this always returns false. In the tutorial it returns true while
        /// every own tower and base is alive, and false once any one of them is dead; with no own
        /// towers the loop finds none dead and it returns true.
        /// </summary>
        public override bool ShouldStop()
        {
            if (m_Bot.IsTutorial())
            {
                List<MOBA_Tower> towers = GetMyTowers();
                if (towers == null) return true;
                
                bool isAnyDead = false;
                for (int i = 0; i < towers.Count; i++)
                {
                    if (towers[i].IsDead())
                    {
                        isAnyDead = true;
                        break;
                    }
                }
                return (!isAnyDead);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Picks the closest living own tower whose squared distance from the bot is below 484,
        /// that is nearer than 22 units, or null when none qualifies. Example: living towers at 10
        /// and 15 units give 100 and 225, so the first wins; a lone tower at 25 units gives 625 and
        /// the result is null. Enemy towers are never considered.
        /// </summary>
        public MOBA_Tower GetNearestVisibleTower()
        {
            List<MOBA_Tower> towers = GetMyTowers();

            int count = towers.Count;
            if (count == 0) return null;

            Vector3 aPosition = GetBot().GetMyLocalPosition();

            // Seeds the search with the first tower only if it is alive and in range. Otherwise
            // nearestTower stays null, and the sqrDistance of 0 is never compared, because the
            // null check below accepts the next in-range tower.
            MOBA_Tower nearestTower = !towers[0].IsDead() && (towers[0].GetLocalPosition() - aPosition).sqrMagnitude < 484f ? towers[0] : null;
            float sqrDistance = nearestTower != null ? (nearestTower.GetLocalPosition() - aPosition).sqrMagnitude : 0;
            for (int i = 1; i < count; i++)
            {
                if (towers[i].IsDead()) continue;
                float distance = (towers[i].GetLocalPosition() - aPosition).sqrMagnitude;
                if (nearestTower == null || distance < sqrDistance)
                {
                    if (distance < 484f)
                    {
                        sqrDistance = distance;
                        nearestTower = towers[i];
                    }
                }
            }

            return nearestTower;
        }

        /// <summary>
        /// These getters return the stored lists themselves, so changes made by callers alter this
        /// logic's state.
        /// </summary>
        public List<CapturingTarget> GetObjects()
        {
            return m_Objects;
        }

        public List<MOBA_Tower> GetMyTowers()
        {
            return m_MyTowers;
        }

        public List<MOBA_Tower> GetEnemyTowers()
        {
            return m_EnemyTowers;
        }

        /// <summary>
        /// Adds no checks of its own and returns whatever the base update returns.
        /// </summary>
        public override bool FixedUpdateObject(float deltaTime)
        {
            if (base.FixedUpdateObject(deltaTime)) return true;
            return false;
        }
    }
}
