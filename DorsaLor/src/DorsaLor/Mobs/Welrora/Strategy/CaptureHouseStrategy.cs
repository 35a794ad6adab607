/*
 * Uses the shared capture routine for a house; the capture counts as finished only when the target
 * is captured and its current team equals the bot's mob tag.
 */
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class CaptureHouseStrategy : CaptureStrategy
    {
        public CaptureHouseStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        protected override bool IsCapturedByMyTeam()
        {
            var capturingTarget = GetTarget() as CapturingTarget;
            return capturingTarget.IsCaptured() && capturingTarget.GetCurrentTeam() == GetBot().GetMobTag();
        }
    }
}
