/*
 * Starts the actor moving toward its attack target's position and succeeds immediately. It fails
 * when the actor cannot move or attack, or when GetTargetPosition reports no position.
 */
namespace DorsaLor.AI
{
    using UnityEngine;

    [Node("MoveToTarget")]
    public sealed class MoveToTarget : Node
    {
        protected override void OnTick(IActor actor)
        {
            var moveable = actor as IMoveable;
            var attacker = actor as IAttacker;
            Vector3 targetPosition;
            if (moveable != null && attacker != null && attacker.GetTargetPosition(out targetPosition))
            {
                moveable.MoveTo(targetPosition, false);
                this.Success();
            }
            else
            {
                this.Fail();
            }
        }
    }
}
