/*
 * Decorator that turns a finished child's Success or Failure into Success; a Running child keeps
 * it Running.
 */
namespace DorsaLor.AI
{
    [Node("AlwaysSucceed")]
    public sealed class Succeeder : DecoratorNode
    {
        protected override void OnDecorate(Result result)
        {
            switch (result)
            {
                case Result.Running:
                    break;

                default:
                    this.Success();
                    break;
            }
        }
    }
}
