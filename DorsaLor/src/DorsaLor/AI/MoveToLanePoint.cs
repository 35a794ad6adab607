/*
 * Looks up the world position of the current lane point by lane and point index and passes it to
 * MoveTo. The node succeeds at once, without waiting for arrival.
 */
namespace DorsaLor.AI
{
    using UnityEngine;

    [Node("MoveToLanePoint")]
    public sealed class MoveToLanePoint : Node
    {
        protected override void OnTick(IActor actor)
        {
            var laneFollower = actor as ILaneFollower;
            var moveable = actor as IMoveable;
            var laneContext = actor.Context as ILaneContext;
            if (laneFollower != null && moveable != null && laneContext != null)
            {
                Vector3 point;
                // Fails when the lane or point index is out of range.
                if (laneContext.GetPointOnLane(laneFollower.CurrentLaneIndex, laneFollower.CurrentPointOnLane, out point))
                {
                    moveable.MoveTo(point, true);
                    this.Success();
                }
                else
                {
                    this.Fail();
                }
            }
        }
    }
}
