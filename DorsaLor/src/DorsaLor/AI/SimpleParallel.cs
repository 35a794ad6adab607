/*
 * Composite that ticks its children in list order each tick and takes the first Success or Failure
 * as its result, leaving later children unticked that tick. If every child runs, it stays Running.
 */
namespace DorsaLor.AI
{
    using System.Collections.Generic;

    [Node("Parallel")]
    public sealed class SimpleParallel : CompositeNode
    {
        protected override void OnComposite(List<INode> nodes, IActor actor)
        {
            foreach (var currentNode in nodes)
            {
                if (actor.Context.Tracer != null)
                {
                }

                Result status = currentNode.Tick(actor);
                if (status != Result.Running)
                {
                    this.SetResult(status);
                    return;
                }
            }
        }
    }
}
