/*
 * Planet request that stores the ushort instanceId under instanceid as an integer, so its value
 * lies between 0 and 65535.
 */
using DorsaLor.Network.Request.Planet;

namespace DorsaLor.Network.Request.Construction
{
	public sealed class RemoveObstacleRequest : PlanetBaseRequest
	{
		public RemoveObstacleRequest(ushort instanceId, EventCallback callback) : base(callback)
		{
			this.m_Request["instanceid"].AsInt = instanceId;
		}
	}
}
