/*
 * In-app fulfilment request with no fields of its own.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class FulFillInAppsRequest : PlanetBaseRequest
	{
		public FulFillInAppsRequest(EventCallback callback)
			: base(callback)
		{
            
		}
    }
}
