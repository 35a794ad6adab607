/*
 * Base for nodes with an ordered list of children. The sealed OnTick hands the list to the
 * subclass's OnComposite, but only when at least one child is present.
 */
namespace DorsaLor.AI
{
    using System.Collections.Generic;

    public abstract class CompositeNode : Node, ICompositeNode
    {
        private List<INode> m_Nodes = new List<INode>();

        protected CompositeNode()
        {
        }

        public List<INode> Nodes
        {
            get { return this.m_Nodes; }
        }

        protected sealed override void OnTick(IActor actor)
        {
            // With no children OnComposite is skipped, so the result stays Running, as Node.Tick
            // set it.
            if (this.m_Nodes.Count > 0)
            {
                if (actor.Context.Tracer != null)
                {
                }

                this.OnComposite(this.m_Nodes, actor);

                if (actor.Context.Tracer != null)
                {
                }
            }
        }

        protected abstract void OnComposite(List<INode> nodes, IActor actor);

        /// <summary>
        /// Returns this node so that Add calls can be chained while building a tree.
        /// </summary>
        public ICompositeNode Add(INode node)
        {
            this.Nodes.Add(node);
            return this;
        }
    }
}
