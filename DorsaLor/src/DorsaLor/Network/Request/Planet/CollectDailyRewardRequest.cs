
/*
 * Sends only the day and the character id; bonus type and scale stay on the object as public
 * fields for the callback to read.
 */
namespace DorsaLor.Network.Request.Planet
{
    public sealed class CollectDailyRewardRequest : ResourcesBasedRequest
	{
		public DailyBonus.BonusType m_BonusType;
		public float m_Scale;

        public CollectDailyRewardRequest(string charId, int day, float scale, DailyBonus.BonusType bType, EventCallback callback)
            : base(callback)
		{ 
			m_Request["day"].AsInt = day;
			m_BonusType = bType;
			m_Scale = scale;
            m_Request["charId"] = charId;
        }
    }
}
