/*
 * An effect that can be resized to fit a given radius.
 */
namespace DorsaLor
{
    public interface IFitSizeEffect
    {
        void FitRadius(float radius);
    }
}
