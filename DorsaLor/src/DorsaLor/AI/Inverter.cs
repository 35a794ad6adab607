/*
 * Decorator that swaps the child's Success and Failure. A Running child leaves this node Running,
 * since no case matches it.
 */
namespace DorsaLor.AI
{
    [Node("Invert")]
    public sealed class Inverter : DecoratorNode
    {
        protected override void OnDecorate(Result result)
        {
            switch (result)
            {
                case Result.Success:
                    this.SetResult(Result.Failure);
                    break;

                case Result.Failure:
                    this.SetResult(Result.Success);
                    break;
            }
        }
    }
}
