/*
 * Planet request that stores instanceId under instanceid; the ushort widens to int, so the value
 * lies between 0 and 65535.
 */
using DorsaLor.Network.Request.Planet;

namespace DorsaLor.Network.Request.Construction
{
	public sealed class SpeedUpBuildingRequest : PlanetBaseRequest
	{
		public SpeedUpBuildingRequest(ushort instanceId, EventCallback callback) : base(callback)
		{
			this.m_Request["instanceid"].AsInt = instanceId;
		}
    }
}
