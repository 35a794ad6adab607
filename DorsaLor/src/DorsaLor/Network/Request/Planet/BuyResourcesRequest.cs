/*
 * Builds a resource purchase: the price type as its enum member name, the amount as an integer,
 * and the character id.
 */
namespace DorsaLor.Network.Request.Planet
{
	//{
	//	"type": "BuyResourcesRequest",
	//	"id": 100,
	//	"p_type" : PriceType,
	//	"amount" : int
	//}
	public sealed class BuyResourcesRequest : ResourcesBasedRequest
	{
		public BuyResourcesRequest(string charId, PriceType type, int amount, EventCallback callback)
			: base(callback)
		{
			this.m_Request["p_type"] = type.ToString();
			this.m_Request["amount"].AsInt = amount;
            m_Request["charId"] = charId;
		}
    }
}
