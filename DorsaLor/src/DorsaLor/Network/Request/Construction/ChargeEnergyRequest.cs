/*
 * Resources-based request that sets only the charId field; the base constructor receives the
 * callback.
 */
using DorsaLor.Network.Request.Planet;

namespace DorsaLor.Network.Request.Construction
{
	public sealed class ChargeEnergyRequest : ResourcesBasedRequest
	{
		public ChargeEnergyRequest(string charId, EventCallback callback) : base(callback)
		{
			this.m_Request["charId"] = charId;
		}
    }
}
