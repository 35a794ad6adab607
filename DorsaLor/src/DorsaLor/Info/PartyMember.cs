/*
 * Describes one party entry: either a joined member built from server JSON, or a pending invitee
 * built from id, name, party number and role. UpdateInfo is the merge step used at construction
 * and by PartyInfo for later messages. Each field is overwritten only when its key is present, so
 * partial status messages keep earlier values. Role, queue state, room type and party number can
 * also be changed locally through setters, without any server call.
 */
namespace DorsaLor.Info {
    using SimpleJSONExt;
    using DorsaLor.Network;
    public class PartyMember {
        public enum PartyRole {
            Player,
            Spectator
        }

        private string m_InstanceId;
        private int m_Rating;
        private string m_CharId;
        private string m_PlayerId;
        private string m_PlayerName;
        private string m_ActiveSkin;
        private HeroType m_Type;

        private int[] m_Spells;

        /// <summary>
        /// Starts at None. CancelQueueState resets it locally.
        /// </summary>
        private RequestManager.QueueState m_QueueState = RequestManager.QueueState.None;
        private bool m_Online;
        private int m_PartyNumber;
        public class PartyMemberGuildInfo {
            private readonly string m_GuildId;
            private readonly string m_Name;
            private readonly int m_Logo;
            public PartyMemberGuildInfo(JSONClass data) {
                m_GuildId = data["id"];
                m_Name = data["name"];
                m_Logo = data["logo"].AsInt;
            }

            public string GetName() {
                return m_Name;
            }

            public string GetId() {
                return m_GuildId;
            }

            public int GetLogo() {
                return m_Logo;
            }
        }
        private PartyMemberGuildInfo m_GuildInfo;
        private PartyRole m_Role;
        /// <summary>
        /// Starts as a default BadgeData. UpdateInfo replaces it following the badge rule below.
        /// </summary>
        private BadgeData m_Badge = new BadgeData();
        private Room.RoomType m_RoomType = Room.RoomType.None;

        /// <summary>
        /// Invitee constructor. Only id, name, number and role are set; everything else keeps its
        /// default, such as no instance id and offline.
        /// </summary>
        public PartyMember(string id, string name, int partyNumber, PartyRole role) {
            m_PlayerId = id;
            m_PlayerName = name;
            m_PartyNumber = partyNumber;
            m_Role = role;
        }

        /// <summary>
        /// Id and name are read only here, and UpdateInfo never changes them. Role, number and the
        /// other fields come through UpdateInfo.
        /// </summary>
        public PartyMember(JSONClass data) {
            m_PlayerId = data["id"];
            m_PlayerName = data["name"];
            UpdateInfo(data);
        }

        public override string ToString() {
            return "PartyMember(" +
                "instanceId=\"" + m_InstanceId + "\"" +
                " rating=" + m_Rating +
                " charId=\"" + m_CharId + "\"" +
                " playerId=\"" + m_PlayerId + "\"" +
                " playerName=\"" + m_PlayerName + "\"" +
                " activeSkin=\"" + m_ActiveSkin + "\"" +
                " type=" + m_Type +
                " queueState=" + m_QueueState +
                " online=" + m_Online +
                " party=" + m_PartyNumber +
                ")";
        }

        public void UpdateInfo(JSONClass data) {
            if (data.ContainsKey("activeSkin")) {
                m_ActiveSkin = data["activeSkin"];
            }
            if (data.ContainsKey("herotype")) {
                m_Type = EnumHelper.ParseEnum<HeroType>(data["herotype"]);
            }
            if (data.ContainsKey("charId")) {
                m_CharId = data["charId"];
            }
            if (data.ContainsKey("instanceid")) {
                m_InstanceId = data["instanceid"];
            }
            if (data.ContainsKey("online")) {
                m_Online = data["online"].AsBool;
            }
            if (data.ContainsKey("queueState")) {
                m_QueueState = EnumHelper.ParseEnum<RequestManager.QueueState>(data["queueState"]);
            }
            if (data.ContainsKey("partyNumber")) {
                m_PartyNumber = data["partyNumber"].AsInt;
            }
            if (data.ContainsKey("role")) {
                m_Role = EnumHelper.ParseEnum<PartyRole>(data["role"]);
            }
            if (data.ContainsKey("rating")) {
                m_Rating = data["rating"].AsInt;
            }
            if (data.ContainsKey("roomType")) {
                m_RoomType = EnumHelper.ParseEnum<Room.RoomType>(data["roomType"]);
            }
            // A guild without an id, or no guild key at all, keeps the earlier guild info. Nothing
            // here clears it.
            if (data.ContainsKey("guild") && data["guild"].AsObject.ContainsKey("id")) {
                m_GuildInfo = new PartyMemberGuildInfo(data["guild"].AsObject);
            }
            // While the badge id is 0, every update replaces the badge, using 0 when badgeId is
            // absent. Once the id is nonzero, say 7, only a message carrying badgeId replaces it.
            if (m_Badge.GetBadgeId() == 0) {
                m_Badge = data.ContainsKey("badgeId") ? new BadgeData(data["badgeId"].AsInt) : new BadgeData(0);
            } else if (data.ContainsKey("badgeId")) {
                m_Badge = new BadgeData(data["badgeId"].AsInt);
            }
            // The array is replaced wholesale and sized to the incoming count. If the key is
            // absent, the earlier array stays, which is null if none was ever set.
            if (data.ContainsKey("spells")) {
                JSONArray spellsArray = data["spells"].AsArray;
                m_Spells = new int[spellsArray.Count];
                for (int i = 0; i < spellsArray.Count; ++i) {
                    m_Spells[i] = spellsArray[i].AsInt;
                }
            }
        }

        public BadgeData GetBadgeInfo() {
            return m_Badge;
        }

        public PartyRole GetRole() {
            return m_Role;
        }

        public Room.RoomType GetRoomType() {
            return m_RoomType;
        }

        public bool HasGuild() {
            return m_GuildInfo != null;
        }

        public PartyMemberGuildInfo GetGuildInfo() {
            return m_GuildInfo;
        }

        public int GetPartyNumber() {
            return m_PartyNumber;
        }

        public void SetPartyNumber(int number) {
            m_PartyNumber = number;
        }

        public void SetRoomType(Room.RoomType type) {
            m_RoomType = type;
        }

        /// <summary>
        /// Local change only. Nothing is sent to the server.
        /// </summary>
        public void BecomeSpectator() {
            m_Role = PartyRole.Spectator;
        }

        public bool IsOnline() {
            return m_Online;
        }

        public bool IsSpectator() {
            return m_Role == PartyRole.Spectator;
        }

        public bool IsPlayer() {
            return m_Role == PartyRole.Player;
        }

        public string GetPlayerId() {
            return m_PlayerId;
        }

        public string GetCharacterId() {
            return m_CharId;
        }

        /// <summary>
        /// False until a message carrying instanceid has been merged.
        /// </summary>
        public bool HasInstanceId() {
            return m_InstanceId != null;
        }

        public string GetInstanceId() {
            return m_InstanceId;
        }

        public string GetPlayerName() {
            return m_PlayerName;
        }

        public string GetActiveSkin() {
            return m_ActiveSkin;
        }

        public RequestManager.QueueState GetQueueState() {
            return m_QueueState;
        }

        public void CancelQueueState() {
            m_QueueState = RequestManager.QueueState.None;
        }

        public int GetRating() {
            return m_Rating;
        }

        public HeroType GetHeroType() {
            return m_Type;
        }

        public int[] GetSpells() {
            return m_Spells;
        }
    }
}
