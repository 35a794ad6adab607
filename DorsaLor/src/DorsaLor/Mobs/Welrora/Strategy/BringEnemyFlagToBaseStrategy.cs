/*
 * Steers a bot that carries the enemy flag back to where its own team's flag sits. The enemy flag
 * is reached through the CapturingTarget set on this strategy, and the team's own flag comes from
 * CaptureLogic.MyFlag. Each fixed step keeps moving only while the enemy flag is Taken and the own
 * flag is OnBase. Any other mix of states resets or ends the move and leaves through
 * SwitchStrategy(false). The goal is a 1-unit sphere at the own flag's position. It is set first
 * by SetTarget and set again when movement completes and every 3 seconds.
 */
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class BringEnemyFlagToBaseStrategy : Strategy
    {

        #region MetaInfo

        public static string Name
        {
            get { return typeof(BringEnemyFlagToBaseStrategy).Name; }
        }

        #endregion

        /// <summary>
        /// Seconds after which the move goal is set again even if the bot has not arrived, so it
        /// follows the own flag's current position.
        /// </summary>
        private const float MOVING_RESET_TIME = 3f;
        private ArenaLogic.ArenaLogic arenaLogic;
        /// <summary>
        /// Seconds since the move goal was last forced; only cleared by the 3-second refresh below.
        /// </summary>
        protected float m_FromMoving;

        public BringEnemyFlagToBaseStrategy(DorsaLor.Mobs.Welrora.ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            m_FromMoving += delta;

            // The cast throws InvalidCastException if the arena logic is not a CaptureLogic.
            CaptureLogic captureLogic = (CaptureLogic) m_Logic;

            // Expects the strategy target to be a CapturingTarget wrapping an ArenaFlag; if either
            // is missing, enemyFlag is null and the switch below throws.
            ArenaFlag enemyFlag = (GetTarget() as CapturingTarget).GetTarget() as ArenaFlag;

            CapturingTarget myFlag = captureLogic.MyFlag;

            switch (enemyFlag.m_FlagState)
            {
                case ArenaFlag.FlagState.Taken:
                    // The enemy flag is being carried, so what happens next depends only on where
                    // the team's own flag is.
                    switch ((myFlag.GetTarget() as ArenaFlag).m_FlagState)
                    {
                        case ArenaFlag.FlagState.OnBase:
                            // On arrival the goal is rebuilt at the own flag's current position,
                            // so the bot stays at the base instead of idling on a stale point.
                            if (!GetMoveSensor().MovementCompleted(true, 1f))
                            {
                                GetMoveSensor().FixedUpdateObject(delta);
                            }
                            else
                            {
                                GetMoveSensor().Reset();
                                GetMoveSensor().SetPreMoveTarget(new MoveSensor.SphereTarget(myFlag.GetLocalPosition(), 1f));
                            }

                            break;
                        case ArenaFlag.FlagState.Taken:
                        case ArenaFlag.FlagState.Dropped:
                            GetMoveSensor().Reset();
                            // The own flag has left its base, so carrying the enemy flag home
                            // stops here.
                            SwitchStrategy(false);
                            return true;
                    }

                    break;
                // Any enemy flag state other than Taken ends this strategy.
                default:
                    SwitchStrategy(false);
                    return true;
            }

            // With 0.02 s steps, 150 steps pass before this refresh fires, whatever the arrival
            // check above did.
            if (m_FromMoving >= MOVING_RESET_TIME)
            {
                m_FromMoving = 0;
                GetMoveSensor().Reset();
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.SphereTarget(myFlag.GetLocalPosition(), 1f));
            }

            return false;
        }

        public override void SetTarget(object target)
        {
            base.SetTarget(target);
            if (GetTarget() != null)
            {
                GetMoveSensor().Reset();
                CaptureLogic captureLogic = (CaptureLogic) m_Logic;
                CapturingTarget myFlag = captureLogic.MyFlag;
                GetMoveSensor().SetPreMoveTarget(new MoveSensor.SphereTarget(myFlag.GetLocalPosition(), 1f));
            }
        }

        public override string GetName()
        {
            return Name;
        }

        /// <summary>
        /// Returns false when the health fraction is at or below hp. For example, 30 of 100 health
        /// with hp 0.5 gives 0.3, which is not above 0.5, so the result is false.
        /// </summary>
        private bool ShouldTakeOurFlag(float hp)
        {
            if (GetBot().GetHealth() / GetBot().GetMaxHealth() <= hp)
            {
                return false;
            }

            return true;
        }
    }
}
