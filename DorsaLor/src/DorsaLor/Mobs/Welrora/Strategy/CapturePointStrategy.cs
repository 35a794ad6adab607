/*
 * Keeps a bot moving inside a territory flag's sphere until its team holds the flag. Each step
 * switches to WaitingStrategy in three cases: the flag is missing, the flag is already captured by
 * the bot's team, or an enemy is visible while the bot is outside 1.3 times the flag's collider
 * radius. Otherwise the bot aims for a ring around the flag centre.
 */
using DorsaLor.Mobs.Welrora.Sensor.Move;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class CapturePointStrategy : Strategy
    {

        #region Settings

        public static string Name
        {
            get { return typeof(CapturePointStrategy).Name; }
        }


        #endregion

        public CapturePointStrategy(DorsaLor.Mobs.Welrora.ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        private bool NearFlag(TerritoryFlag flag)
        {
            // Allows 30% beyond the collider. With radius 10, the bot counts as near within 13
            // units.
            return Vector3.Distance(GetBot().GetMyLocalPosition(), flag.GetLocalPosition()) <= (flag.GetComponent<SphereCollider>().radius * 1.3f);
        }


        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            TerritoryFlag flag = GetTarget() as TerritoryFlag;
            if (flag != null)
            {
                // Once near the flag, visible enemies no longer pull the bot away, so it keeps
                // capturing under fire.
                if (!NearFlag(flag) && GetVisionSensor().HasVisibleEnemy())
                {
                    SwitchStrategy(WaitingStrategy.Name);
                    return false;
                }

                // Keeps moving while the flag is uncaptured or is held by another team's tag.
                if (!flag.isCaptured() || flag.m_CurrentTeam != GetBot().GetMobTag())
                {
                    // The goal is rebuilt and advanced on every step. With collider radius 10, the
                    // ring spans 2 to 7 units from the centre, well inside the capture sphere.
                    GetMoveSensor().SetPreMoveTarget(
                        new MoveSensor.BagelTarget(
                            flag.GetLocalPosition(),
                            flag.GetComponent<SphereCollider>().radius * 0.2f,
                            flag.GetComponent<SphereCollider>().radius * 0.7f)).FixedUpdateObject(delta);
                    return true;
                }else
                {
                    SwitchStrategy(WaitingStrategy.Name);
                    return false;
                }
            }
            else
            {
                SwitchStrategy(WaitingStrategy.Name);
                return false;
            }
        }

        public override string GetName()
        {
            return Name;
        }
    }
}
