/*
 * Composite that runs children in order while they succeed. It takes the result of the first child
 * that fails or runs, and succeeds once all have succeeded.
 */
namespace DorsaLor.AI
{
    using System.Collections.Generic;

    [Node("Sequence")]
    public sealed class Sequence : CompositeNode
    {
        private int m_CurrentNode;

        protected override void OnStart(IActor actor)
        {
            this.m_CurrentNode = 0;
        }

        protected override void OnComposite(List<INode> nodes, IActor actor)
        {
            Result status = Result.Success;

            // Example with three children: if the second returns Running, m_CurrentNode stays 1,
            // and the next tick resumes there without re-running the first.
            while (status == Result.Success && this.m_CurrentNode < nodes.Count)
            {
                var node = nodes[this.m_CurrentNode];
                if (actor.Context.Tracer != null)
                {
                }

                status = node.Tick(actor);
                if (status == Result.Success)
                {
                    this.m_CurrentNode++;
                }
            }

            this.SetResult(status);
        }
    }
}
