/*
 * Recent planet attacks request with no fields beyond id and type.
 */
using UnityEngine;
using DorsaLor.Info;

namespace DorsaLor.Network.Request.Planet
{
	public sealed class GetLastPlanetAttacksRequest : PlanetBaseRequest
	{
		public GetLastPlanetAttacksRequest(EventCallback callback)
			: base(callback)
		{
            
		}
    }
}
