/*
 * Territory-flag capture target with no behaviour beyond its base class.
 */
namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class CapturingTrainTarget : CapturingTerritoryFlagTarget
    {
        public CapturingTrainTarget(TerritoryFlag target) : base(target)
        {
        }
    }
}
