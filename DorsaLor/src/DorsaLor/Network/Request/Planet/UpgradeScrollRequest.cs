/*
 * Builds a request carrying a character id and an integer talent id; GetTalentId reads the talent
 * back out of the request body.
 */
using SimpleJSONExt;
using UnityEngine;
namespace DorsaLor.Network.Request.Planet
{
    public sealed class UpgradeScrollRequest : PlanetWithCharIdBaseRequest
    {

        public UpgradeScrollRequest(string charId, int talentIntId, EventCallback callback) : base(callback)
        {
            m_Request["talent"].AsInt = talentIntId;
            m_Request["charId"] = charId;
        }

        public int GetTalentId()
        {

            return m_Request["talent"].AsInt;
        }

    }
}
