/*
 * Reports Running while the actor is moving to its target and succeeds once it stops. It fails if
 * the actor cannot move.
 */
namespace DorsaLor.AI
{
    [Node("DoMove")]
    public sealed class DoMove : Node
    {
        protected override void OnTick(IActor actor)
        {
            var moveable = actor as IMoveable;
            if (moveable != null)
            {
                if (!moveable.IsMovingToTarget)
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
