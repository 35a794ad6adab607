/*
 * Class attribute that carries a name string, exposed as JSONName, for tagging node types.
 */
namespace DorsaLor.AI
{
    using System;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NodeAttribute : Attribute
    {
        public NodeAttribute(string jsonName)
        {
            this.JSONName = jsonName;
        }

        public string JSONName { get; private set; }
    }
}
