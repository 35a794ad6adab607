/*
 * An AI actor exposes an IContext, which carries a Tracer.
 */
namespace DorsaLor.AI
{
    public interface IActor
    {
        IContext Context { get; }
    }
}
