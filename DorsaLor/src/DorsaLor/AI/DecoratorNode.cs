/*
 * Base for nodes that wrap a single child. Each tick runs the child and passes its result to
 * OnDecorate, which decides this node's own result; a decorator with no child fails.
 */
namespace DorsaLor.AI
{
    public abstract class DecoratorNode : Node, IDecoratorNode
    {
        protected DecoratorNode()
        {
        }

        public INode Node { get; set; }

        protected sealed override void OnTick(IActor actor)
        {
            if (this.Node != null)
            {
                if (actor.Context.Tracer != null)
                {
                }

                // Whatever OnDecorate leaves unset stays Running.
                this.OnDecorate(this.Node.Tick(actor));

                if (actor.Context.Tracer != null)
                {
                }
            }
            else
            {
                this.Fail();
            }
        }

        protected abstract void OnDecorate(Result result);

        public void Set(INode node)
        {
            this.Node = node;
        }
    }
}
