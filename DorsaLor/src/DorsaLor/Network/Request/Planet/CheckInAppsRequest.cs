/*
 * In-app check request carrying no fields beyond id and type.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class CheckInAppsRequest : PlanetBaseRequest
	{
		public CheckInAppsRequest(EventCallback callback)
			: base(callback)
		{

        }
    }
}
