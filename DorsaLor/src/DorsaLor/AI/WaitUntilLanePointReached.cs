/*
 * Succeeds once the context reports the current lane point reached by the actor's position, and
 * stays Running until then. It fails only when the actor or the context lacks the lane or movement
 * interfaces.
 */
namespace DorsaLor.AI
{
    public sealed class WaitUntilLanePointReached : Node
    {
        protected override void OnTick(IActor actor)
        {
            var laneFollower = actor as ILaneFollower;
            var moveable = actor as IMoveable;
            var laneContext = actor.Context as ILaneContext;
            if (laneFollower != null && moveable != null && laneContext != null)
            {
                if (laneContext.IsPointReached(laneFollower.MobTag, laneFollower.CurrentLaneIndex, laneFollower.CurrentPointOnLane, moveable.CurrentPosition))
                {
                    this.Success();
                }
            }
            else
            {
                this.Fail();
            }
        }
    }
}
