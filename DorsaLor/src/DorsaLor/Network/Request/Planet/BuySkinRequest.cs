/*
 * Resources-based request that stores skinName under the skin key and charId under charId.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class BuySkinRequest : ResourcesBasedRequest
	{
		public BuySkinRequest(string charId, string skinName, EventCallback callback) : base(callback)
		{
			this.m_Request["skin"] = skinName;
			this.m_Request["charId"] = charId;
		}
	}
}
