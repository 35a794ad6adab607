/*
 * Territory-flag capture target with no behaviour beyond its base class.
 */
namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class CapturingGoblinHouseTarget : CapturingTerritoryFlagTarget
    {
        public CapturingGoblinHouseTarget(TerritoryFlag target) : base(target)
        {
        }
    }
}
