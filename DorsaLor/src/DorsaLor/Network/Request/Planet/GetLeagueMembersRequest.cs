/*
 * League members request carrying only the base id and type.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class GetLeagueMembersRequest : PlanetBaseRequest
	{
		public GetLeagueMembersRequest(EventCallback callback):base(callback)
		{
			
		}
	}
}
