/*
 * Buff panel that uses the element-panel behaviour unchanged.
 */
namespace FENNOVO
{
    public class PnlBuffs : PnlElements
    {
    }
}
