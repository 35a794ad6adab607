/*
 * Builds a landscape change request carrying the given array of new values.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class ChangeLandscapeRequest : PlanetBaseRequest
	{
		public ChangeLandscapeRequest(SimpleJSONExt.JSONArray newValues, EventCallback callback)
			: base(callback)
		{
			this.m_Request["landscape"] = newValues;
        }
    }
}
