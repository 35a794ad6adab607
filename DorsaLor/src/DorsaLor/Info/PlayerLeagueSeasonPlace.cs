/*
 * Holds one past season's league and division, read from the "league" and "division" keys and
 * written back under the same keys; both are fixed after construction.
 */
using SimpleJSONExt;
using DorsaLor.League;

namespace DorsaLor.Info
{
	public class PlayerLeagueSeasonPlace
	{
		private readonly League.League m_League;
		private readonly int m_Division;

		public PlayerLeagueSeasonPlace(JSONClass data)
		{
			m_League = EnumHelper.ParseEnum<League.League>(data["league"]);
			m_Division = data["division"].AsInt;
		}

		public int GetDivision()
		{
			return m_Division;
		}

		public League.League GetLeague()
		{
			return m_League;
		}

		public JSONClass Serialize()
		{
			var obj = new JSONClass();
			obj["league"] = StringBuffer.GetStringFromEnum(m_League);
			obj["division"].AsInt = m_Division;
			return obj;
		}
	}
}
