/*
 * Builds a resource collection request for a production building's instance id.
 */
namespace DorsaLor.Network.Request.Construction
{
	public sealed class CollectResourcesRequest : Planet.ResourcesBasedRequest
	{
		public CollectResourcesRequest(BuildingProduction mine, EventCallback callback)
			: base(callback)
		{
			// A null mine leaves instanceid out.
			if (mine != null) this.m_Request["instanceid"].AsInt = mine.m_InstanceId;
        }
    }
}
