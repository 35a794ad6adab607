/*
 * Stores the index of the lane point nearest the actor's position in CurrentPointOnLane and then
 * succeeds.
 */
namespace DorsaLor.AI
{
    public sealed class FindNearestPointOnLane : Node
    {
        protected override void OnTick(IActor actor)
        {
            var moveable = actor as IMoveable;
            var laneFollower = actor as ILaneFollower;
            var laneContext = actor.Context as ILaneContext;
            if (moveable != null && laneFollower != null && laneContext != null)
            {
                var pointOnLane = laneContext.GetNearestPointOnLane(laneFollower.CurrentLaneIndex, moveable.CurrentPosition);
                // A negative index means an unknown lane or a lane with no points. In that case
                // the stored point is left untouched and the node fails.
                if (pointOnLane >= 0)
                {
                    laneFollower.CurrentPointOnLane = pointOnLane;
                    this.Success();
                    return;
                }
            }

            this.Fail();
        }
    }
}
