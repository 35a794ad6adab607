/*
 * Builds a construction request: the building type's name, the instance id and the character id,
 * then the position's own fields written into the request by SaveToJSON.
 */
namespace DorsaLor.Network.Request.Construction
{
	public sealed class ConstructBuildingRequest : Planet.ResourcesBasedRequest
	{
		public ConstructBuildingRequest(string charId, BuildingType type, BuildingPosition pos, ushort instanceId, EventCallback callback)
			: base(callback)
		{
			this.m_Request["building"] = type.ToString();
			this.m_Request["instanceid"].AsInt = instanceId;
            m_Request["charId"] = charId;
            pos.SaveToJSON(this.m_Request);
		}
    }
}
