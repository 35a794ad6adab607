/*
 * Builds a guild list request with integer counts of entries above and below.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class GetGuildsAroundRequest : PlanetBaseRequest
	{
		public GetGuildsAroundRequest(int itemsAbove, int itemsBelow, EventCallback callback)
			: base(callback)
		{
			this.m_Request["above"].AsInt = itemsAbove;
			this.m_Request["below"].AsInt = itemsBelow;
        }
    }
}
