/*
 * Builds a move request for a placed building, identified by its instance id.
 */
namespace DorsaLor.Network.Request.Construction
{
	public sealed class MoveBuildingRequest : Planet.PlanetBaseRequest
	{
		public MoveBuildingRequest(BuildingBase building, EventCallback callback)
			: base(callback)
		{
			this.m_Request["instanceid"].AsInt = building.m_InstanceId;

			// A gate sends its position key as x and its forward key as r; any other building
			// writes its position through SaveToJSON.
			if (building is BuildingGate)
			{
				this.m_Request["x"].AsInt = building.m_BuildPosition.m_Key;
				this.m_Request["r"].AsInt = ((BuildingGate)building).m_ForwardKey;
			}
			else
				building.m_BuildPosition.SaveToJSON(this.m_Request);

        }
    }
}
