/*
 * Decision step for capture-the-flag bots driven by CaptureLogic's two flags. A visible enemy is
 * fought first when the obstacle cast returns false: always for Lardhead and Imbecile, and three
 * times in four for any other intellect. Without a fight, the states of both flags choose the
 * errand: carrying the enemy flag home, recovering the team's own flag, guarding the enemy flag
 * while another bot carries it, or going to capture it. Apart from the base step, true is returned
 * only after a switch to fight; the flag branches switch and return false.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class WaitingFlagStrategy : WaitingStrategy
    {
        public WaitingFlagStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public new static string Name => nameof(WaitingFlagStrategy);

        public override string GetName()
        {
            return Name;
        }

        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
                return true;

            var logic = ((CaptureLogic)m_Logic);
            var haveEnemy = GetVisionSensor().GetNearestEnemyPrioritizePlayers();
            if(haveEnemy)
            {
                bool waStaight = VisionSensor.CastAgainstAllObstacles(
                    GetBot().GetMyLocalPosition(),
                    haveEnemy.GetLocalPosition() - GetBot().GetMyLocalPosition(),
                    GetBot().GetMobTag(),
                    GetBot().GetGameManager());
                if (!waStaight)
                {
                    switch (logic.GetIntellect())
                    {
                        case Intellect.Lardhead:
                        case Intellect.Imbecile:
                            SwitchStrategy(FightStrategy.Name).SetTarget(haveEnemy);
                            return true;
                        default:
                            // Random.Range(0, 4) yields 0 to 3, so the values 0, 1 and 2 lead to a
                            // fight.
                            if (Random.Range(0, 4) < 3) //25% to miss
                            {
                                SwitchStrategy(FightStrategy.Name).SetTarget(haveEnemy);
                                return true;
                            }

                            break;
                    }
                }
            }

            var enemyFlagState = (logic.EnemyFlag.GetTarget() as ArenaFlag).m_FlagState;
            var myFlagState = (logic.MyFlag.GetTarget() as ArenaFlag).m_FlagState;

            // Only Taken, OnBase and Dropped are handled; any other enemy flag state leaves the
            // strategy unchanged this tick.
            switch (enemyFlagState)
            {
                case ArenaFlag.FlagState.Taken:
                    // When this bot is the carrier and its own flag is taken or dropped, it goes
                    // to recover that flag before delivering; otherwise it brings the enemy flag
                    // home.
                    if ((logic.EnemyFlag.GetTarget() as ArenaFlag).m_FollowingPlayer == (GetBot() as GamePlayer))
                    {
                        if (myFlagState == ArenaFlag.FlagState.Taken || myFlagState == ArenaFlag.FlagState.Dropped)
                            SwitchStrategy(TakeAwayFlagStrategy.Name).SetTarget(logic.MyFlag);
                        else
                            SwitchStrategy(BringEnemyFlagToBaseStrategy.Name).SetTarget(logic.EnemyFlag);
                    }
                    else if (myFlagState == ArenaFlag.FlagState.Dropped || myFlagState == ArenaFlag.FlagState.Taken)
                    {
                        SwitchStrategy(TakeAwayFlagStrategy.Name).SetTarget(logic.MyFlag);
                    }
                    else
                    {
                        // Another bot carries the enemy flag and the team flag is on base, so this
                        // bot guards the carried flag.
                        SwitchStrategy(ProtectFlagStrategy.Name).SetTarget(logic.EnemyFlag);
                    }

                    break;
                case ArenaFlag.FlagState.OnBase:
                case ArenaFlag.FlagState.Dropped:
                    if (myFlagState == ArenaFlag.FlagState.Dropped || myFlagState == ArenaFlag.FlagState.Taken)
                    {
                        // With the team flag off base, a coin flip splits bots between recovering
                        // it and going for the enemy flag.
                        if (Random.Range(0, 2) == 1)
                            SwitchStrategy(TakeAwayFlagStrategy.Name).SetTarget(logic.MyFlag);
                        else
                            SwitchStrategy(CaptureStrategy.Name).SetTarget(logic.EnemyFlag);
                    }
                    else
                    {
                        SwitchStrategy(CaptureStrategy.Name).SetTarget(logic.EnemyFlag);
                    }

                    break;
            }
            
            return false;
        }
        protected override bool CanSwitchToFight()
        {
            return base.CanSwitchToFight() && !IsMyFlagDroppedBeside();
        }
        public bool IsMyFlagDroppedBeside()
        {
            return GetVisionSensor().IsMyFlagDroppedBeside();
        }
    }
}
