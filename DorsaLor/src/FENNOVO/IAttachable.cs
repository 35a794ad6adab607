/*
 * Something attached to an ICanParentScale that can be reparented or hidden.
 */
namespace FENNOVO
{
    public interface IAttachable
    {
        void SetParent(ICanParentScale parent);

        void ForceHide(ICanParentScale parent);
    }
}
