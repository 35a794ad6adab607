/*
 * Resources-based request whose one field set here is charId, taken from the argument.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class BuyGuildExpRequest : ResourcesBasedRequest
	{
		public BuyGuildExpRequest(string charId, EventCallback callback) : base(callback)
		{
			m_Request["charId"] = charId;
		}
    }
}
