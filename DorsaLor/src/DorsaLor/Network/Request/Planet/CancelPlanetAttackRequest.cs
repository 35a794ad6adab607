/*
 * Cancel request with only id and type, built on BaseRequest.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class CancelPlanetAttackRequest : BaseRequest
	{
		public CancelPlanetAttackRequest(EventCallback callback)
			: base(callback)
		{
            
		}
    }
}
