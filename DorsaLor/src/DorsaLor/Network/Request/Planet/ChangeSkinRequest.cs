/*
 * Resources-based request that sets skinName under the skin key and charId under charId, and
 * passes the callback to the base.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class ChangeSkinRequest : ResourcesBasedRequest
	{
		public ChangeSkinRequest(string charId, string skinName, EventCallback callback) : base(callback)
		{
			this.m_Request["skin"] = skinName;
			this.m_Request["charId"] = charId;
		}
	}
}
