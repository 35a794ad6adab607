/*
 * Condition node that succeeds when the actor is an IAttacker with a target, and fails otherwise,
 * including for actors that cannot attack.
 */
namespace DorsaLor.AI
{
    [Node("HasTarget")]
    public sealed class HasTarget : Node
    {
        protected override void OnTick(IActor actor)
        {
            var attacker = actor as IAttacker;
            if (attacker != null && attacker.HasTarget)
            {
                this.Success();
            }
            else
            {
                this.Fail();
            }
        }
    }
}
