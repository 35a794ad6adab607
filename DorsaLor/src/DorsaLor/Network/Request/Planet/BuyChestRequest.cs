/*
 * Builds a chest purchase request for a character. GetChestNumber returns the number stored in the
 * request, so a callback can tell which chest was asked for.
 */
namespace DorsaLor.Network.Request.Planet
{
    //outcoming state
    //"type" : "BuyChestRequest",
    //"id" : 0,
    //"number" : int
    public sealed class BuyChestRequest : PlanetWithCharIdBaseRequest
    {
        public BuyChestRequest(string charId, int chestNumber, EventCallback callback)
            : base(callback)
        {
            this.m_Request["number"].AsInt = chestNumber;
            this.m_Request["charId"] = charId;
        }

        public int GetChestNumber()
        {
            return this.m_Request["number"].AsInt;
        }
    }
}
