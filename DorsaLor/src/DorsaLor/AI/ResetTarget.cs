/*
 * Clears the attacker's target through ResetTarget and succeeds. An actor that is not an IAttacker
 * fails.
 */
namespace DorsaLor.AI
{
    [Node("ResetTarget")]
    public sealed class ResetTarget : Node
    {
        protected override void OnTick(IActor actor)
        {
            var attacker = actor as IAttacker;
            if (attacker != null)
            {
                attacker.ResetTarget();
                this.Success();
            }
            else
            {
                this.Fail();
            }
        }
    }
}
