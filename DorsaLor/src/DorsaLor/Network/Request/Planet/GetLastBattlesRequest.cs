using UnityEngine;
using DorsaLor.Info;

namespace DorsaLor.Network.Request.Planet
{
	public sealed class GetLastBattlesRequest : PlanetBaseRequest
	{
		/// <summary>
		/// Without a history id, no "historyId" key is sent.
		/// </summary>
		public GetLastBattlesRequest(EventCallback callback)
			: base(callback)
		{
            
		}

	    /// <summary>
	    /// GetLastBattle request. historyId - id of battleresult
	    /// </summary>
	    /// <param name="historyId">if historyId is equal to 0, then current battle will be requested.</param>
	    /// <param name="callback"></param>
		public GetLastBattlesRequest(string historyId, EventCallback callback)
			: base(callback)
		{
		    // Names the battle result to fetch, and the string is sent unchanged.
		    m_Request["historyId"] = historyId;
		}
    }
}
