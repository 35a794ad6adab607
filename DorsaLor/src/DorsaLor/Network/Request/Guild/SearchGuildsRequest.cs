/*
 * Builds a guild search request with the search text under params.
 */
namespace DorsaLor.Network.Request.Guild
{
	public sealed class SearchGuildsRequest : Planet.PlanetBaseRequest
	{
		public SearchGuildsRequest(string searchStr, EventCallback callback)
			: base(callback)
		{
			m_Request["params"] = searchStr;
        }
    }
}
