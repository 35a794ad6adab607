/*
 * Resources-based request with two fields: instanceId stored as integer instanceid, and charId
 * stored as a string under charId.
 */
using DorsaLor.Network.Request.Planet;

namespace DorsaLor.Network.Request.Construction
{
	public sealed class UpgradeRequest : ResourcesBasedRequest
	{
		public UpgradeRequest(string charId, ushort instanceId, EventCallback callback) : base(callback)
		{
			this.m_Request["instanceid"].AsInt = instanceId;
			this.m_Request["charId"] = charId;
		}
	}
}
