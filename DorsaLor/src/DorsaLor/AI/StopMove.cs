/*
 * Halts the actor's movement through StopMove and succeeds. Actors that cannot move fail.
 */
namespace DorsaLor.AI
{
    [Node("StopMove")]
    public sealed class StopMove : Node
    {
        protected override void OnTick(IActor actor)
        {
            var moveable = actor as IMoveable;
            if (moveable != null)
            {
                moveable.StopMove();
                this.Success();
            }
            else
            {
                this.Fail();
            }
        }
    }
}
