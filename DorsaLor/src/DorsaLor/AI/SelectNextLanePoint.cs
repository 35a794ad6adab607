/*
 * Advances CurrentPointOnLane through the context's GetNextPointOnLane, which compares the two
 * neighbouring points by distance to the mob tag's enemy base. The node succeeds even when the
 * index comes back unchanged.
 */
namespace DorsaLor.AI
{
    /// <summary>
    /// Selects the next lane point toward the enemy base.
    /// </summary>
    public sealed class SelectNextLanePoint : Node
    {
        protected override void OnTick(IActor actor)
        {
            var laneFollower = actor as ILaneFollower;
            var laneContext = actor.Context as ILaneContext;
            if (laneFollower != null && laneContext != null)
            {
                laneFollower.CurrentPointOnLane = laneContext.GetNextPointOnLane(laneFollower.MobTag, laneFollower.CurrentLaneIndex, laneFollower.CurrentPointOnLane);
                this.Success();
            }
            else
            {
                this.Fail();
            }
        }
    }
}
