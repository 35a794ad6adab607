/*
 * Condition node that succeeds while the actor is within its WanderDistance of the nearest segment
 * of its current lane.
 */
namespace DorsaLor.AI
{
    [Node("InRangeFromLane")]
    public sealed class InRangeFromLane : Node
    {
        protected override void OnTick(IActor actor)
        {
            var context = actor.Context as ILaneContext;
            var laneFollower = actor as ILaneFollower;
            var moveable = actor as IMoveable;
            var attacker = actor as IAttacker;
            if (context != null && laneFollower != null && moveable != null && attacker != null)
            {
                var distance = context.GetDistanceToLane(laneFollower.CurrentLaneIndex, moveable.CurrentPosition);
                // The context returns -1 for an unknown lane, which the lower bound rejects. With
                // a wander distance of 5, a distance of 4.2 passes and 5.1 fails.
                if (distance >= 0.0f && distance <= attacker.WanderDistance)
                {
                    this.Success();
                    return;
                }
            }

            this.Fail();
        }
    }
}
