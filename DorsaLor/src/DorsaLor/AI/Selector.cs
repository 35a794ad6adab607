/*
 * Composite that tries children in order until one does not fail. The first Success or Running
 * result becomes its own, and it fails only when every child fails.
 */
namespace DorsaLor.AI
{
    using System.Collections.Generic;

    [Node("Selector")]
    public sealed class Selector : CompositeNode
    {
        private int m_CurrentNode;

        protected override void OnStart(IActor actor)
        {
            this.m_CurrentNode = 0;
        }

        protected override void OnComposite(List<INode> nodes, IActor actor)
        {
            Result status = Result.Failure;

            // m_CurrentNode survives between ticks, so a Running child is resumed on the next tick
            // without retrying the children that failed before it.
            while (status == Result.Failure && this.m_CurrentNode < nodes.Count)
            {
                var node = nodes[this.m_CurrentNode];
                if (actor.Context.Tracer != null)
                {
                }

                status = node.Tick(actor);
                if (status == Result.Failure)
                {
                    this.m_CurrentNode++;
                }
            }

            this.SetResult(status);
        }
    }
}
