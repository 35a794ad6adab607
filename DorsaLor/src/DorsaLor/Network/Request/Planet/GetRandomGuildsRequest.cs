/*
 * Random guilds request carrying only id and type fields.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class GetRandomGuildsRequest : PlanetBaseRequest
	{
		public GetRandomGuildsRequest(EventCallback callback)
			: base(callback)
		{
            
		}
    }
}
