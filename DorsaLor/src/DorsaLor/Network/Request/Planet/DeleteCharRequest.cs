/*
 * Request built on PlanetWithCharIdBaseRequest that sets charId from the argument; the base takes
 * the callback.
 */
namespace DorsaLor.Network.Request.Planet
{
	public sealed class DeleteCharRequest : PlanetWithCharIdBaseRequest
	{
		public DeleteCharRequest(string charId, EventCallback callback) : base(callback)
		{
			this.m_Request["charId"] = charId;
        }
	}
}
