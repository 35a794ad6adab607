/*
 * Editor energy purchase request with no fields beyond id and type.
 */
namespace DorsaLor.Network.Request.Planet
{
    public sealed class BuyEditorEnergyRequest : ResourcesBasedRequest
    {
        public BuyEditorEnergyRequest(EventCallback callback)
            : base(callback)
        {
        }
    }
}
