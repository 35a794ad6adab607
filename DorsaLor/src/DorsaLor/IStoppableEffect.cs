/*
 * An effect that can be told to end through Stop.
 */
namespace DorsaLor
{
    public interface IStoppableEffect
    {
        void Stop();
    }
}
