/*
 * Walking-around strategy aimed at a building; it supplies the parent with the m_Key of the target
 * building's m_BuildPosition as its target index.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.ArenaLogic;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class WalkingAroundBuildingStrategy : WalkingAroundStrategy
    {
        public WalkingAroundBuildingStrategy(ArenaLogic.ArenaLogic logic) : base (logic)
        {
        }

        public override string GetName()
        {
            return Name;
        }

        public new static string Name => nameof(WalkingAroundBuildingStrategy);

        /// <summary>
        /// The target must be a BuildingBase; otherwise target is null and the member access
        /// throws.
        /// </summary>
        protected override int GetTargetIndex()
        {
            var target = (GetTarget() as BuildingBase);
            return target.m_BuildPosition.m_Key;
        }
    }
}
