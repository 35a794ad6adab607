/*
 * Drives a bot attacking a tower, but only while an allied walking mob with the same mob tag
 * stands inside the tower's attack radius. Without such a mob it clears the spell logic's
 * long-term target and switches to running away from the tower. A missing or dead tower switches
 * it to waiting. SetMovementTarget places the bot: melee bots walk to the tower itself. Ranged
 * bots stand just inside attack range, offset toward the nearest capture point and rotated a few
 * degrees, or approach to 80% of range when still outside it. Start, Resume and SetTarget all
 * recompute this position.
 */
using DorsaLor.Mobs.Welrora.ArenaLogic;
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor.Move;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class AttackTowerStrategy : Strategy
    {
        private GameMobBase m_Goblin;
        /// <summary>
        /// Read once from the auto-attack distance in the constructor.
        /// </summary>
        private readonly float m_AttackRange;

        public AttackTowerStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
            m_AttackRange = CommonParameters.GetAutoAttackDistance();
        }

        public static string Name => typeof(AttackTowerStrategy).Name;

        public override string GetName()
        {
            return Name;
        }

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }
            var tower = GetTarget() as MOBA_Tower;
            if (tower == null ||
                tower.IsDead())
            {
                SwitchStrategy(WaitingStrategy.Name);
                return false;
            }

            // The mob is cached until it dies or leaves the tower's attack radius. The first match in the bot's mob list is taken.
            if (m_Goblin != null && (m_Goblin.IsDead() ||
                Vector3.Distance(tower.GetLocalPosition(), m_Goblin.GetLocalPosition()) > tower.GetAttackRadius()))
            {
                m_Goblin = null;
            }
            if (m_Goblin == null)
            {
                var mobs = GetBot().GetMobs();
                foreach (var pair in mobs)
                {
                    var mob = pair.Value as MOBA_WalkingMob;
                    if (mob != null && !mob.IsDead() &&
                        mob.mobTag == GetBot().GetMobTag() &&
                        Vector3.Distance(tower.GetLocalPosition(), mob.GetLocalPosition()) <= tower.GetAttackRadius())
                    {
                        m_Goblin = mob;
                        break;
                    }
                }
            }
            if (m_Goblin == null)
            {
                //рядом нет гоблинов - убегаем от башни
                GetSpellLogic().ResetLongTermTarget(tower);
                SwitchStrategy(RunAwayFromTurretStrategy.Name).SetTarget(tower);
                return false;
            }
            
            // Melee bots keep moving toward the tower. Ranged bots move until within 1 unit of
            // their goal, then pick a fresh position each step.
            if (IsMelee() || !GetMoveSensor().MovementCompleted(true, 1))
            {
                GetMoveSensor().FixedUpdateObject(delta);
            }
            else
            {
                SetMovementTarget();
            }
            return true;
        }

        public override void Start()
        {
            base.Start();
            SetMovementTarget();
        }

        /// <summary>
        /// Radius of the sphere goal used for ranged positioning.
        /// </summary>
        private static readonly float MOVE_RANGE = 7f;

        private float GetAttackRange()
        {
            return m_AttackRange;
        }

        /// <summary>
        /// Strictly less than the attack range, measured from the bot to the tower.
        /// </summary>
        private bool InsideAttackRange(MOBA_Tower tower)
        {
            return Vector3.Distance(GetBot().GetMyLocalPosition(), tower.GetLocalPosition()) < GetAttackRange();
        }

        private void SetMovementTarget()
        {
            var target = GetTarget() as MOBA_Tower;
            if (target != null)
            {
                var towerPos = target.GetLocalPosition();
                // Makes the spell logic prefer the tower over the nearest enemy.
                GetSpellLogic().SetLongTermTarget(target);
                if (IsMelee())
                {
                    GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget(towerPos)).FixedUpdateObject(0);
                }
                else
                {
                    var myPos = GetBot().GetMyLocalPosition();
                    if (InsideAttackRange(target))
                    {
                        var list = (m_Logic as MobaLogic).GetObjects();
                        var size = list.Count;
                        CapturingTarget nearest = null;
                        float dist = 0f;
                        for (int i = 0; i < size; i++)
                        {
                            // Uses <= so that on equal distances the later capture point in the
                            // list wins.
                            var curDist = Vector3.Distance(towerPos, list[i].GetCapturingPointCenter());
                            if (nearest == null || curDist <= dist)
                            {
                                dist = curDist;
                                nearest = list[i];
                            }
                        }

                        if (nearest != null)
                        {
                            // Points from the tower toward the capture point's center, 90% of
                            // attack range long; with a range of 10 that is 9 units.
                            var moveHere = (nearest.GetCapturingPointCenter() - towerPos).normalized*
                                           (GetAttackRange()*0.9f);
                            var towerToCP = nearest.GetLocalPosition() - towerPos;
                            // The sign of the cross product's y component tells which side of
                            // moveHere the capture point's local position lies on, and so which
                            // way to rotate.
                            bool counterClockWise = Vector3.Cross(moveHere, towerToCP).y < 0;
                            // Rotates the goal around the vertical axis by 10° for a main base or
                            // 15° for other towers, positive when counterClockWise and negative
                            // otherwise.
                            moveHere = Quaternion.Euler(0f, (target is MOBA_MainBase ? 10 : 15)*(counterClockWise ? 1 : -1), 0f)*moveHere;
                            GetMoveSensor().SetPreMoveTarget(new MoveSensor.SphereTarget(moveHere + towerPos, MOVE_RANGE))
                                .FixedUpdateObject(0);
                        }
                        else
                        {
                            Debug.LogError("nearest is null");
                            GetMoveSensor().SetPreMoveTarget(new MoveSensor.SphereTarget(myPos, MOVE_RANGE))
                                .FixedUpdateObject(0);
                        }
                    }
                    else
                    {
                        // Outside range, the bot heads for the point on the tower-to-bot line at
                        // 80% of range; with a range of 10 that is 8 units from the tower, on the
                        // bot's side.
                        var moveVector = (myPos - target.GetLocalPosition()).normalized*(GetAttackRange()*0.8f);
                        var point = moveVector + target.GetLocalPosition();
                        GetMoveSensor().SetPreMoveTarget(new MoveSensor.PointTarget(point))
                                .FixedUpdateObject(0);
                    }
                }
            }
        }

        public override void SetTarget(object target)
        {
            base.SetTarget(target);
            SetMovementTarget();
        }

        public override void Resume()
        {
            base.Resume();
            SetMovementTarget();
        }
    }
}
