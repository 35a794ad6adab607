/*
 * Decorator that stays Running while its child fails or runs, and succeeds once the child
 * succeeds.
 */
namespace DorsaLor.AI
{
    [Node("RepeatUntilSuccess")]
    public sealed class RepeatUntilSuccess : DecoratorNode
    {
        protected override void OnDecorate(Result result)
        {
            if (result == Result.Success)
            {
                this.Success();
            }
        }
    }
}
