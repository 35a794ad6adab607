
namespace DorsaLor.Network.Request.Planet
{
	//outcoming state
	//"type" : "BuyBadgeRequest",
	//"id" : 0,
	//"active" : int

	public sealed class BuyBadgeRequest : PlanetBaseRequest
	{
		public BuyBadgeRequest(int id, EventCallback callback) : base(callback)
		{
		    // The badge id goes under "active", as the header shows.
		    m_Request["active"].AsInt = id;
		}
	}
}
