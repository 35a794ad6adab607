/*
 * Builds a scroll activation request for a talent id and a character. GetTalentId reads the id
 * back from the request, so a callback can tell which talent was sent.
 */
namespace DorsaLor.Network.Request.Planet
{
    //outcoming state
    //"type" : "ActivateScrollRequest",
    //"id" : 0,
    //"talent" : int
    public sealed class ActivateScrollRequest : PlanetWithCharIdBaseRequest
    {
        public ActivateScrollRequest(string charId, int talentIntId, EventCallback callback)
            : base(callback)
        {
            this.m_Request["talent"].AsInt = talentIntId;
            m_Request["charId"] = charId;
        }

        public int GetTalentId()
        {
            return this.m_Request["talent"].AsInt;
        }
    }
}
