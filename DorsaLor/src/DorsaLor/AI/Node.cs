/*
 * Base for tree nodes with a lifecycle driven by Tick. OnInit runs once on the first tick, OnStart
 * runs whenever the node begins a new run, OnTick does the work each tick, and OnFinish runs when
 * a result other than Running is set. Subclasses report through Success, Fail or SetResult;
 * setting nothing leaves the node Running.
 */
namespace DorsaLor.AI
{
    public abstract class Node : INode
    {
        private State m_CurrentState;

        public Node()
        {
            this.m_CurrentState = State.Invalid;
            this.Result = Result.Running;
        }

        public Result Result { get; private set; }

        public Result Tick(IActor actor)
        {
            if (m_CurrentState == State.Invalid)
            {
                this.OnInit(actor);
                this.m_CurrentState = State.Initialized;
            }

            // A node that finished on its last tick is in Finished, not Execute, so its next tick
            // calls OnStart again. This is what makes Selector and Sequence restart from their
            // first child.
            if (m_CurrentState != State.Execute)
            {
                this.OnStart(actor);
                this.m_CurrentState = State.Execute;
            }

            this.Result = Result.Running;
            this.OnTick(actor);

            if (this.Result != Result.Running)
            {
                this.OnFinish(actor);
                this.m_CurrentState = State.Finished;
            }

            return this.Result;
        }

        protected virtual void OnInit(IActor actor)
        {
        }

        protected virtual void OnStart(IActor actor)
        {
        }

        protected virtual void OnTick(IActor actor)
        {
        }

        protected virtual void OnFinish(IActor actor)
        {
        }

        protected void Success()
        {
            this.SetResult(Result.Success);
        }

        protected void Fail()
        {
            this.SetResult(Result.Failure);
        }

        protected void SetResult(Result status)
        {
            this.Result = status;
        }

        private enum State
        {
            Invalid,
            Initialized,
            Execute,
            Finished
        }
    }
}
