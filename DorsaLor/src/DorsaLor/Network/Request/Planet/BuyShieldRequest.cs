namespace DorsaLor.Network.Request.Planet
{
    //outcoming state
    //"type" : "BuyShieldRequest",
    //"id" : 0,
    //"shield" : string
    public sealed class BuyShieldRequest : ResourcesBasedRequest
	{
		public BuyShieldRequest(string shield, EventCallback callback)
			: base(callback)
		{
			// The shield string is sent exactly as the caller passes it.
			this.m_Request["shield"] = shield;
        }
	}
}
