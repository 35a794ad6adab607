/*
 * Decision step for territory-control bots that picks the next strategy each tick from the flags
 * held by TerritoryControlLogic. Standing on a flag takes priority: the bot captures it if its
 * team does not hold it, or protects it when enemies are visible. Otherwise it fights a visible
 * enemy about half the time. Failing that, it heads for a random flag its team does not hold, or
 * protects a random flag when its team holds them all. Switching to fight is blocked while its own
 * flag lies dropped nearby.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class WaitingDominationStrategy : WaitingStrategy
    {
        public WaitingDominationStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public new static string Name => nameof(WaitingDominationStrategy);

        public override string GetName()
        {
            return Name;
        }

        public override bool FixedUpdate(float deltaTime)
        {
            if (base.FixedUpdate(deltaTime))
                return true;

            var logic = ((TerritoryControlLogic)m_Logic);
            // Takes the first flag whose trigger sphere, widened by 30%, contains the bot; a
            // radius of 4 accepts distances up to 5.2.
            var currentFlag = logic.Flags.Find(flag =>
                Vector3.Distance(GetBot().GetMyLocalPosition(), flag.GetLocalPosition()) <= flag.GetComponent<SphereCollider>().radius*1.3f);

            if (currentFlag != null)
            {
                if (!currentFlag.isCaptured() || currentFlag.m_CurrentTeam != GetBot().GetMobTag())
                {
                    SwitchStrategy(CapturePointStrategy.Name).SetTarget(currentFlag);
                    return true;
                }

                if (GetVisionSensor().HasVisibleEnemy())
                {
                    SwitchStrategy(ProtectPointStrategy.Name).SetTarget(currentFlag);
                    return true;
                }
            }

            var haveEnemy = GetVisionSensor().HasVisibleEnemy();
            // Random.Range with ints excludes the upper bound, so rnd is 0 or 1 and a visible
            // enemy is engaged about half the time.
            var rnd = Random.Range(0, 2);
            if (haveEnemy && rnd == 1)
            {
                SwitchStrategy(FightStrategy.Name)
                    .SetTarget(GetVisionSensor().GetNearestEnemyPrioritizePlayers());
            }
            else
            {
                var notMyPoints = logic.Flags.FindAll(f => !f.isCaptured() || !(f.m_CurrentTeam == GetBot().GetMobTag()));
                if (notMyPoints.Count == 0)
                {
                    int index = Random.Range(0, logic.Flags.Count);
                    var myPoint = logic.Flags[index];
                    SwitchStrategy(ProtectPointStrategy.Name).SetTarget(myPoint);
                }
                else
                {
                    int index = Random.Range(0, notMyPoints.Count);
                    var randomPoint = notMyPoints[index];
                    SwitchStrategy(CapturePointStrategy.Name).SetTarget(randomPoint);
                }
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
