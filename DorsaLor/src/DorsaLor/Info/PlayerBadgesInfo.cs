/*
 * Holds a player's badge ids and the one active badge, loaded from a JSON object that may be null.
 * When data is given, the active id can be combined with the player's privilege status. The raw
 * JSON object is kept so that SetActive and AddBadge write their changes back into it as well as
 * into the in-memory fields. With null data, those changes are kept only in memory.
 */
using System.Collections.Generic;
using SimpleJSONExt;

namespace DorsaLor.Info
{
    public class PlayerBadgesInfo
    {
        private int m_Active;
        private List<int> m_Badges;
        private JSONClass m_RawData;

        public PlayerBadgesInfo(JSONClass data, PlayerPrivileges privileges)
        {
            m_Badges = new List<int>();

            if (data != null)
            {
                if (data.ContainsKey("active"))
                {
                    m_Active = data["active"].AsInt;
                }
                else
                {
                    // Zero is the value for no active badge, and it skips the privilege step
                    // below.
                    m_Active = 0;
                }

                if (privileges != null)
                {
                    if (m_Active != 0)
                    {
                        // This runs before the badges list is read, so only the active id is
                        // affected. That id takes the status value through
                        // BadgeData.AddBorderToBadge.
                        UpdatePrivileges(privileges.GetStatus());
                    }
                }

                if (data.ContainsKey("badges"))
                {
                    JSONArray badgesData = data["badges"].AsArray;
                    for (int i = 0; i < badgesData.Count; i++)
                    {
                        m_Badges.Add(badgesData[i].AsInt);
                    }
                }

                // The JSON is kept only when it is not null, and every write-back later checks for
                // this.
                m_RawData = data;
            }
        }

        public void UpdatePrivileges(PlayerPrivileges.Status status)
        {
            m_Active = BadgeData.AddBorderToBadge(m_Active, (int)status);
        }

        public List<int> GetBadges()
        {
            return m_Badges;
        }

        public bool HasBadge(int id)
        {
            // This is a linear scan. Ids added twice through AddBadge stay in the list as
            // duplicates.
            for (int i = 0; i < m_Badges.Count; i++)
            {
                if (m_Badges[i] == id)
                {
                    return true;
                }
            }

            return false;
        }

        public void SetActive(int id)
        {
            m_Active = id;

            if (m_RawData != null)
            {
                // The id is written exactly as given. No privilege status is added here as in the
                // constructor.
                m_RawData["active"].AsInt = id;
            }
        }

        public void AddBadge(int id)
        {
            m_Badges.Add(id);

            if (m_RawData != null)
            {
                // The new id goes at the index equal to the current element count, one past the
                // last element.
                m_RawData["badges"].AsArray[m_RawData["badges"].Count].AsInt = id;
            }
        }

        public int GetActive()
        {
            return m_Active;
        }
    }
}
