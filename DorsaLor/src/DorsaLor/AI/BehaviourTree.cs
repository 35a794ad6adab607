/*
 * Contracts for behaviour trees: a tree is updated with elapsed time and an actor, nodes are
 * ticked with that actor and report a Result, and a loader builds trees from JSON.
 */
namespace DorsaLor.AI
{
    public enum Result
    {
        Running,
        Success,
        Failure,
    }

    public interface IBehaviourTree
    {
        bool Update(float deltaTime, IActor actor);

        bool IsRunning
        {
            get;
        }
    }

    public interface INode
    {
        Result Tick(IActor actor);
    }

    public interface IContext
    {
        Tracer Tracer
        {
            get;
        }
    }

    public interface ICompositeNode
    {
        ICompositeNode Add(INode node);
    }

    /// <summary>
    /// A decorator is itself a node and wraps the single node given to Set.
    /// </summary>
    public interface IDecoratorNode : INode
    {
        void Set(INode node);
    }

    public interface IBehaviourTreeLoader
    {
        IBehaviourTree LoadTreeFromJSON(SimpleJSONExt.JSONClass json);
    }

    public interface INodeFactory
    {
        INode CreateNode(SimpleJSONExt.JSONClass json);
    }
}
