/*
 * Builder purchase request; it sends no fields of its own beyond id and type.
 */
namespace DorsaLor.Network.Request.Planet
{
	//outcoming state
	//"type" : "BuyNextBuilderRequest",
	//"id" : 0

	public sealed class BuyNextBuilderRequest : PlanetBaseRequest
	{
		public BuyNextBuilderRequest(EventCallback callback)
			: base(callback)
		{
            
		}
	}
}
