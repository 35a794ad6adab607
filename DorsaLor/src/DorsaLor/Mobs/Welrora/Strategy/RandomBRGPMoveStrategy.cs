/*
 * Random graph-point movement whose ShouldReset turns true after 3 seconds of steps since Start.
 */
using DorsaLor.Mobs.Welrora.ArenaLogic;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class RandomBRGPMoveStrategy : RandomGPMoveStrategy
    {
        public RandomBRGPMoveStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        /// <summary>
        /// Advanced only when the base FixedUpdate returns false, and zeroed only in Start.
        /// </summary>
        private float m_FromLastRefresh;
        private static float REFRESH_TIME = 3f;

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            m_FromLastRefresh += delta;
            return false;
        }

        protected override bool ShouldReset()
        {
            return m_FromLastRefresh >= REFRESH_TIME;
        }

        public override void Start()
        {
            base.Start();
            m_FromLastRefresh = 0;
        }
    }
}
