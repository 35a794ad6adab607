/*
 * Parses one planet attack record from JSON: two team entries give the attacker and the defender,
 * and top-level keys give duration, scene, time, stars, damage percentage, magic, id and the
 * optional revenge links. Each team entry is an object whose first key is the player id and whose
 * value holds that player's data. PlayerInfo reads this shape, and Attacker also takes the hero
 * type. All parsing happens once in the constructor and every field is readonly.
 */
namespace DorsaLor.Info {
    using SimpleJSONExt;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class PlanetAttackInfo {
        public class PlayerInfo {
            private readonly int m_DeltaRating;
            private readonly string m_Name;
            private readonly string m_Id;
            private readonly int m_Badge;

            public class GuildInfo {
                private readonly string m_Id;
                private readonly string m_Name;

                public GuildInfo(JSONClass data) {
                    m_Id = data["guildId"];
                    m_Name = data["name"];
                }

                public string GetId() {
                    return m_Id;
                }

                public string GetName() {
                    return m_Name;
                }

            }
            private readonly GuildInfo m_GuildInfo;

            public PlayerInfo(JSONClass data) {
                // Only the first key of the team object is used, and any further keys are ignored.
                // An empty object makes First throw.
                KeyValuePair<string, JSONNode> tmp = data.GetDictionary().First();
                JSONClass plrInfo = tmp.Value.AsObject;
                m_DeltaRating = plrInfo["DWorld_Rating"].AsInt;
                m_Name = plrInfo["name"];
                m_Id = tmp.Key;
                m_Badge = plrInfo["badgeId"].AsInt;
                // A missing guild key leaves m_GuildInfo null, which makes HasGuild false.
                if (plrInfo.ContainsKey("guild")) {
                    m_GuildInfo = new GuildInfo(plrInfo["guild"].AsObject);
                }
            }

            public int GetBadgeId() {
                return m_Badge;
            }

            public GuildInfo GetGuildInfo() {
                return m_GuildInfo;
            }

            public bool HasGuild() {
                return m_GuildInfo != null;
            }

            public string GetName() {
                return m_Name;
            }

            public int GetDelataRating() {
                return m_DeltaRating;
            }

            public string GetId() {
                return m_Id;
            }
        }

        public class Attacker : PlayerInfo {
            public Attacker(JSONClass data) : base(data) {
                // Reads the first entry again to take herotype, which PlayerInfo does not keep.
                m_HeroType = EnumHelper.ParseEnum<HeroType>(data.GetDictionary().First().Value["herotype"]);
            }

            private readonly HeroType m_HeroType;

            public HeroType GetHeroType() {
                return m_HeroType;
            }
        }

        public class Defender : PlayerInfo {
            public Defender(JSONClass data) : base(data) {
            }
        }

        private readonly Attacker m_Attacker;
        private readonly Defender m_Defender;
        private readonly int m_Duration;
        private readonly string m_Scene;
        private readonly long m_Time;
        private readonly int m_Stars;
        private readonly int m_DamagePercentage;
        private readonly int m_Magic;
        private readonly string m_Id;
        private readonly string m_RevengeId;
        private readonly string m_OriginalId;

        public PlanetAttackInfo(JSONClass data) {
            // Any parse error is logged with its stack trace and swallowed. Fields assigned before
            // the failure keep their values and the rest stay at defaults: if the defender fails
            // to parse, the attacker is set but the defender and all scalar fields are not.
            try {
                JSONArray teams = data["teams"].AsArray;
                // Team 0 is read as the attacker and team 1 as the defender.
                m_Attacker = new Attacker(teams[0].AsObject);
                m_Defender = new Defender(teams[1].AsObject);
                m_Duration = data["duration"].AsInt;
                m_Scene = data["scene"];
                m_Time = data["time"].AsLong;
                m_Stars = data["stars"].AsInt;
                m_DamagePercentage = data["damagepercentage"].AsInt;
                m_Magic = data["magic"].AsInt;
                // Absent keys give null, and null or empty makes WasRevenged and IsRevenge report
                // false.
                m_RevengeId = data.ContainsKey("revengeId") ? data["revengeId"] : null;
                m_OriginalId = data.ContainsKey("originalId") ? data["originalId"] : null;
                m_Id = data["id"];
            } catch (System.Exception ex) {
                Debug.LogError(ex.StackTrace);
            }
        }

        public long GetTime() {
            return m_Time;
        }

        public string GetId() {
            return m_Id;
        }

        public string GetScene() {
            return m_Scene;
        }

        public bool WasRevenged() {
            return !string.IsNullOrEmpty(m_RevengeId);
        }

        public bool IsRevenge() {
            return !string.IsNullOrEmpty(m_OriginalId);
        }

        public string GetRevengeId() {
            return m_RevengeId;
        }

        public string GetOriginalId() {
            return m_OriginalId;
        }

        public int GetStars() {
            return m_Stars;
        }

        public int GetDuration() {
            return m_Duration;
        }

        public int GetDamagePercentage() {
            return m_DamagePercentage;
        }

        public int GetMagic() {
            return m_Magic;
        }

        public Defender GetDefender() {
            return m_Defender;
        }

        public Attacker GetAttacker() {
            return m_Attacker;
        }
    }
}
