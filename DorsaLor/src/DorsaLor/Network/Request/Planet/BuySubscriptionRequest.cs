/*
 * Builds a subscription purchase; the period is sent as the SubsPeriod member name, not its
 * number.
 */
namespace DorsaLor.Network.Request.Planet
{
    //outcoming state
    //"type" : "BuySubscriptionRequest",
    //"id" : 0,
    //"time" : SubsPeriod
    public sealed class BuySubscriptionRequest : PlanetBaseRequest
    {
        public BuySubscriptionRequest(CommonParameters.SubsPeriod period, EventCallback callback)
            : base(callback)
        {
            m_Request["time"] = period.ToString();
        }
    }
}
