/*
 * Leaf that succeeds on every tick; it implements INode directly, without Node's lifecycle.
 */
namespace DorsaLor.AI
{
    [Node("Success")]
    public sealed class Success : INode
    {
        public Result Tick(IActor actor)
        {
            return Result.Success;
        }
    }
}
