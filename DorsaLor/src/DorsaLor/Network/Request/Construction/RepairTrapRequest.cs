/*
 * Resources-based request that stores instanceId under instanceid as an integer; because it is a
 * ushort, the value lies between 0 and 65535.
 */
using DorsaLor.Network.Request.Planet;

namespace DorsaLor.Network.Request.Construction
{
	public sealed class RepairTrapRequest : ResourcesBasedRequest
	{
		public RepairTrapRequest(ushort instanceId, EventCallback callback) : base(callback)
		{
			this.m_Request["instanceid"].AsInt = instanceId;
		}
	}
}
