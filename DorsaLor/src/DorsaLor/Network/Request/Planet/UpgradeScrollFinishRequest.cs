/*
 * Sends a character id and integer talent id, then judges success from the response's status field
 * before firing the callback.
 */
using SimpleJSONExt;
using UnityEngine;
namespace DorsaLor.Network.Request.Planet
{
    public sealed class UpgradeScrollFinishRequest : PlanetWithCharIdBaseRequest
    {

        public UpgradeScrollFinishRequest(string charId, int talentIntId, EventCallback callback): base(callback)
        {
            
            m_Request["talent"].AsInt = talentIntId;
            m_Request["charId"] = charId;
        }

        public int GetTalentId()
        {

            return m_Request["talent"].AsInt;
        }

     
        public override void CheckResponce(RequestManager manager)
        {
            // Only the exact string ok counts as success; any other status value marks the request
            // failed.
            if (string.Equals((string)m_Responce["status"], "ok"))
            {
                m_Status = RequestStatus.Success;
            }
            else
            {
                m_Status = RequestStatus.Failed;
            }

            // The callback runs on both outcomes, after m_Status is set.
            SendCallBack();
        }
    }
}
