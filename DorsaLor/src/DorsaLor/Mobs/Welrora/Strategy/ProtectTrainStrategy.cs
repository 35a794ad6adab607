/*
 * Guards a train cart by reusing the parent's ring patrol and adding only an exit test. The bot
 * goes back to waiting when there is no capturing target, when the inner target is not a
 * Train_Cart, or when the cart has arrived.
 */
using DorsaLor.Mobs.Welrora.ArenaLogic;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class ProtectTrainStrategy : ProtectStrategy
    {
        public ProtectTrainStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            return false;
        }

        protected override bool ShouldReset()
        {
            CapturingTarget target = GetTarget() as CapturingTarget;

            if (target == null)
            {
                return true;
            }
            
            Train_Cart cart = target.GetTarget() as Train_Cart;

            if (cart == null)
            {
                return true;
            }

            // Arrival ends protection because the parent checks ShouldReset at the start of every
            // tick.
            if (cart.GetStatus() == StationCenterLogic.TrainStatus.Arrived)
            {
                return true;
            }

            return false;
        }
    }
}
