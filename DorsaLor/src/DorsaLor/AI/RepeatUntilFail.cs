/*
 * Decorator that stays Running while its child succeeds or runs, and succeeds once the child
 * fails.
 */
namespace DorsaLor.AI
{
    [Node("RepeatUntilFail")]
    public sealed class RepeatUntilFail : DecoratorNode
    {
        protected override void OnDecorate(Result result)
        {
            if (result == Result.Failure)
            {
                this.Success();
            }
        }
    }
}
