/*
 * Uses the shared capture routine for a train cart. ShouldReset sends the bot to waiting when the
 * target is missing, when the target has no Train_Cart, or when the train's status is Arrived.
 * While walking, each step scans the TrainLogic trampolines and hands the bot to
 * TrampolineStrategy for the first one that starts within 20 units and is closer than the target.
 * Without such a trampoline, a walk lasting 3 s is pushed back to None so the base routine plans
 * it again.
 */
using DorsaLor.Mobs.Welrora.ArenaLogic;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class CaptureTrainStrategy : CaptureStrategy
    {
        private float MOVING_RESET_TIME = 3f;

        public CaptureTrainStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            var capturingTarget = GetTarget() as CapturingTarget;
            if (m_CapturingState == CapturingState.Movement)
            {
                // Throws NullReferenceException on the next line if the arena logic is not a
                // TrainLogic, because the as-cast yields null.
                var m_MOBALogic = m_Logic as TrainLogic;
                var trampolines = m_MOBALogic.GetTrampolines();

                Vector3 botPoint = GetBot().GetMyLocalPosition();
                ArenaTrampoline neededTrampoline = null;
                // Takes the first match in list order, not the nearest. A trampoline start 15
                // units away with the target 30 away qualifies; with the target 10 away it is
                // skipped.
                for (int i = 0; i < trampolines.Count; i++)
                {
                    var curTrampoline = trampolines[i];
                    if (curTrampoline != null)
                    {
                        var dist = Vector3.Distance(curTrampoline.GetFromPosition(), botPoint);
                        if (dist <= 20 && dist < Vector3.Distance(capturingTarget.GetLocalPosition(), botPoint))
                        {
                            neededTrampoline = curTrampoline;
                            break;
                        }
                    }
                }

                if (neededTrampoline != null)
                {
                    // SwitchStrategy returns the new strategy, so the chosen trampoline becomes
                    // its target.
                    SwitchStrategy(TrampolineStrategy.Name).SetTarget(neededTrampoline);
                    return true;
                }

                // m_FromMoving is advanced by the base routine during Movement, so this caps one
                // walk at 3 s before planning it again.
                if (m_FromMoving >= MOVING_RESET_TIME)
                {
                    m_FromMoving = 0;
                    GetMoveSensor().Reset();
                    SetState(CapturingState.None);
                }
            }


            return false;
        }

        protected override bool IsCapturedByMyTeam()
        {
            var capturingTarget = GetTarget() as CapturingTarget;
            // A capture by another team does not count, so the bot keeps contesting the cart.
            if (capturingTarget.IsCaptured() && capturingTarget.GetCurrentTeam() == GetBot().GetMobTag())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returning true makes the base routine switch to WaitingStrategy before any movement is
        /// planned.
        /// </summary>
        protected override bool ShouldReset()
        {
            var capturingTarget = GetTarget() as CapturingTarget;
            if (capturingTarget == null)
            {
                return true;
            }

            var train = capturingTarget.GetTarget() as Train_Cart;
            if (train == null)
            {
                return true;
            }

            if (train.GetStatus() == StationCenterLogic.TrainStatus.Arrived)
            {
                return true;
            }

            return false;
        }
    }
}
