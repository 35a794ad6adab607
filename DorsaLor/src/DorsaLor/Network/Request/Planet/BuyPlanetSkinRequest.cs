/*
 * Builds a planet skin purchase with the skin's name and the buying character's id.
 */
namespace DorsaLor.Network.Request.Planet
{
    //outcoming state
    //"type" : "BuyPlanetSkinRequest",
    //"id" : 0,
    //"skin" : string
    public sealed class BuyPlanetSkinRequest : ResourcesBasedRequest
	{
		public BuyPlanetSkinRequest(string charId, string skinName, EventCallback callback)
            : base(callback)
		{
			this.m_Request["skin"] = skinName;
		    m_Request["charId"] = charId;
		}
	}
}
