/*
 * Sets the current point on the lane to index 1 and succeeds. The lane index itself is left
 * unchanged.
 */
namespace DorsaLor.AI
{
    public sealed class SelectLane : Node
    {
        protected override void OnTick(IActor actor)
        {
            var laneFollower = actor as ILaneFollower;
            if (laneFollower != null)
            {
                laneFollower.CurrentPointOnLane = 1;
                this.Success();
            }
            else
            {
                this.Fail();
            }
        }
    }
}
