/*
 * Leaf that fails on every tick; it implements INode directly, without Node's lifecycle.
 */
namespace DorsaLor.AI
{
    [Node("Failure")]
    public sealed class Failure : INode
    {
        public Result Tick(IActor actor)
        {
            return Result.Failure;
        }
    }
}
