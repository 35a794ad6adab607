/*
 * Holds one league standing entry read from a JSON object: name, rating, an optional id, an
 * optional guild and the active badge, all fixed at construction. The list position is not part of
 * the JSON and is set afterwards through SetPosition.
 */
using System.Diagnostics.CodeAnalysis;

using SimpleJSONExt;

using DorsaLor.Guild;

namespace DorsaLor.League {
    public class LeagueMember {
        private readonly string mName;
        private readonly int mRating;
        private readonly PlayerLeagueGuildInfo mGuild;
        private readonly string mId;
        private readonly BadgeData m_Badge;

        /// <summary>
        /// Not read from JSON, so it stays 0 until a caller sets it with SetPosition.
        /// </summary>
        private int m_Position;

        public LeagueMember(JSONClass data) {
            mName = data["name"];
            mRating = data["rating"].AsInt;

            // A missing "id" leaves the id null, which IsFake reports as a fake member together
            // with an empty id.
            mId = data.ContainsKey("id") ? data["id"] : null;
            // The guild is parsed only when the key exists, so HasGuild tells whether the JSON
            // carried guild data.
            if (data.ContainsKey("guild")) {
                mGuild = new PlayerLeagueGuildInfo((JSONClass) data["guild"]);
            }

            // The badge is built from the integer found under "badgesInfo" then "active".
            m_Badge = new BadgeData(data["badgesInfo"]["active"].AsInt);
        }

        public string GetName() {
            return mName;
        }

        public int GetRating() {
            return mRating;
        }

        public PlayerLeagueGuildInfo GetGuildInfo() {
            return mGuild;
        }

        public BadgeData GetBadgeInfo() {
            return m_Badge;
        }

        public bool HasGuild() {
            return mGuild != null;
        }

        [SuppressMessage("ReSharper", "ConvertIfStatementToReturnStatement")]
        public string GetId() {
            return mId;
        }

        public bool IsFake() {
            return string.IsNullOrEmpty(mId);
        }

        public void SetPosition(int pos) {
            m_Position = pos;
        }

        public int GetPosition() {
            return m_Position;
        }
    }

    public class PlayerLeagueGuildInfo {
        private readonly string mId;
        private readonly string mName;
        private readonly GuildApi.GuildType m_Type;

        public PlayerLeagueGuildInfo(JSONClass data) {
            mId = data["id"];
            mName = data["name"];
            // When "type" is absent the guild type falls back to the enum value 0.
            m_Type = (GuildApi.GuildType) (data.ContainsKey("type") ? data["type"].AsInt : 0);
        }

        public GuildApi.GuildType GetGuildType() {
            return m_Type;
        }

        public string GetName() {
            return mName;
        }

        public string GetId() {
            return mId;
        }
    }
}
