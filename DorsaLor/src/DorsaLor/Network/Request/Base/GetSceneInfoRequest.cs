namespace DorsaLor.Network.Request.Base
{
	//1. Request your (my) planet from server
	//OUT: {	"type":"GetSceneInfoRequest",
	//		"id":0,
	//		"r":0		}
	//	ID - request ID (ushort),
	//	R - request type (uint32): 0 - my planet, 1 - enemy/politican planet, 2 - statistics
	//3. Request interlocutor (planet) by ID
	//OUT: {	"type" : "GetSceneInfoRequest",
	//		"id" : 11,
	//		"r":3,
	//		"character":"<character id>" }

	public sealed class GetSceneInfoRequest : BaseRequest
	{
		/// <summary>
		/// Each member's int value is sent as "r", so add new members only at the end.
		/// </summary>
		public enum RequestType
		{
			MyPlanet,
			PlanetForAttack,
			MyStatistics,
			MyCharacterFullInfo,
			CharacterPublicInfoArena,
			CharacterPublicInfoPlanetAttack,
			CharactersPublicInfoArena,
			MyCharactersFullInfo
		}

		public GetSceneInfoRequest(RequestType rType, string charId, EventCallback callback) : base(callback)
		{
			this.m_Request["r"].AsInt = (int)rType;
	        // A null charId leaves out "character" entirely.
	        if (charId != null)
	        {
	            this.m_Request["character"] = charId;
	        }
		}

        /// <summary>
        /// "characters" : [string1, string2, ...]
        /// </summary>
        public GetSceneInfoRequest(RequestType rType, SimpleJSONExt.JSONArray chars, int startIndex, int count, EventCallback callback) : base(callback)
		{
			this.m_Request["r"].AsInt = (int)rType;
			// Copies chars[startIndex] through chars[startIndex + count - 1]. For example, start 2
			// and count 3 send items 2, 3 and 4.
			var list = this.m_Request["characters"].AsArray;
			for (int i = startIndex; i < startIndex + count; i++)
			{
                list.Add(chars[i]);
			}
		}
	}
}
