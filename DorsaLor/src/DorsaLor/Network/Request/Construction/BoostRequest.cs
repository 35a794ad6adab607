/*
 * Builds a boost request for one building, sent as its ushort instance id, plus the character id.
 */
using UnityEngine;

//outcoming state

namespace DorsaLor.Network.Request.Construction
{
	public sealed class BoostRequest : Planet.ResourcesBasedRequest
	{
		public BoostRequest(string charId, ushort instanceId, EventCallback callback)
			: base(callback)
		{
			this.m_Request["instanceid"].AsInt = instanceId;
            m_Request["charId"] = charId;
        }
    }
}
