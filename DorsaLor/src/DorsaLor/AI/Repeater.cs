/*
 * Decorator that ticks its child every time but never sets a result, so it stays Running.
 */
namespace DorsaLor.AI
{
    [Node("Repeat")]
    public sealed class Repeater : DecoratorNode
    {
        protected override void OnDecorate(Result result)
        {
        }
    }
}
