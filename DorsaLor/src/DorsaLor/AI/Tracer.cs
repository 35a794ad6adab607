/*
 * Builds an indented text dump of a behaviour tree run. Every mutating method is Conditional on
 * DEBUG_AI, so calls to them are dropped unless that symbol is defined where they are made, and
 * Content then stays empty.
 */
using System.Diagnostics;

namespace DorsaLor.AI
{
    using System.Text;

    public sealed class Tracer
    {
        private const string DEBUG_AI = "DEBUG_AI";

        private int m_Level;

        private StringBuilder m_Dump = new StringBuilder();
        public Tracer()
        {
            this.m_Level = 0;
        }

        public string Content
        {
            get { return this.m_Dump.ToString(); }
        }

        [Conditional(DEBUG_AI)]
        public void PushLevel()
        {
            this.m_Level++;
        }

        [Conditional(DEBUG_AI)]
        public void PopLevel()
        {
            this.m_Level--;
        }

        [Conditional(DEBUG_AI)]
        public void Prepare(IBehaviourTree tree)
        {
            this.m_Dump.Length = 0;
            this.m_Dump.Append(tree.IsRunning ? "[RUNNNG]\n\r" : "[STOPPED]\n\r");
        }

        [Conditional(DEBUG_AI)]
        public void Trace(INode node, IActor actor)
        {
            // Indents two spaces per level, so a node traced at level 2 is written as four spaces,
            // then "+- ", the node's type name and the actor in parentheses.
            this.m_Dump.Append(' ', this.m_Level * 2);
            this.m_Dump.Append("+- ");
            this.m_Dump.Append(node.GetType().Name);
            this.m_Dump.Append('(');
            this.m_Dump.Append(actor);
            this.m_Dump.Append(")\n\r");
        }
    }
}
