/*
 * Tracks a player's daily bonus state: for each hero type, the day its first-win bonus was last
 * granted, and the day editor energy was last given. Each level builds itself from an optional
 * JSON sub-object, where null or a missing key produces defaults. Serialize writes the same keys
 * back so the output can be parsed again. Granting a hero bonus also records the change in a
 * separate JSON delta.
 */
using System.Collections.Generic;

namespace DorsaLor.Info
{
    public class BonusesInfo
    {
        private readonly DailyBonusesInfo m_DailyBonuses;

        public BonusesInfo(SimpleJSONExt.JSONClass data)
        {
            // A null argument or a missing key still creates a DailyBonusesInfo, filled with
            // default values.
            m_DailyBonuses = new DailyBonusesInfo(data != null && data.ContainsKey("dailyBonuses")
                ? data["dailyBonuses"].AsObject
                : null);
        }

        public DailyBonusesInfo GetDailyBonusesInfo()
        {
            return m_DailyBonuses;
        }

        public SimpleJSONExt.JSONClass Serialize()
        {
            var d = new SimpleJSONExt.JSONClass
            {
                ["dailyBonuses"] = m_DailyBonuses.Serialize()
            };

            return d;
        }

        public class DailyBonusesInfo
        {
            private readonly FirstHerosWinBonusInfo m_FirstHerosWinBonusInfo;
            private int m_LastEditorEnergyGivenDay;

            public DailyBonusesInfo(SimpleJSONExt.JSONClass data)
            {
                m_FirstHerosWinBonusInfo = new FirstHerosWinBonusInfo(data != null && data.ContainsKey("dailyHeroWinBonus")
                    ? data["dailyHeroWinBonus"].AsObject
                    : null);

                // Defaults to day 0 when the key is absent.
                m_LastEditorEnergyGivenDay = data != null && data.ContainsKey("editorEnergyDay")
                    ? data["editorEnergyDay"].AsInt
                    : 0;
            }

            public FirstHerosWinBonusInfo GetFirstHeroesWinBonusInfo()
            {
                return m_FirstHerosWinBonusInfo;
            }

            public int GetLastEditorEnergyGivenDay()
            {
                return m_LastEditorEnergyGivenDay;
            }

            public void UpdateLastEditorEnergyGivenDay(int day)
            {
                m_LastEditorEnergyGivenDay = day;
            }

            public SimpleJSONExt.JSONClass Serialize()
            {
                var d = new SimpleJSONExt.JSONClass
                {
                    ["dailyHeroWinBonus"] = m_FirstHerosWinBonusInfo.Serialize(),
                    ["editorEnergyDay"] = {AsInt = m_LastEditorEnergyGivenDay}
                };

                return d;
            }


            public class FirstHerosWinBonusInfo
            {
                /// <summary>
                /// Null until the first UpdateLastBonusDay. Afterwards it holds only the hero types
                /// updated during this object's lifetime, each with its new day.
                /// </summary>
                private SimpleJSONExt.JSONClass m_Changes;

                /// <summary>
                /// Maps a hero type's integer value to the day its bonus was last granted.
                /// </summary>
                private readonly Dictionary<int, int> m_LastWin = new Dictionary<int, int>();

                public FirstHerosWinBonusInfo(SimpleJSONExt.JSONClass data)
                {
                    if(data == null)
                        return;

                    var dictionary = data.GetDictionary();

                    foreach (var d in dictionary)
                    {
                        var type = (int) EnumHelper.ParseEnum<HeroType>(d.Key);
                        // Dictionary.Add throws if two keys parse to the same hero type.
                        m_LastWin.Add(type, d.Value["day"].AsInt);
                    }
                }

                public SimpleJSONExt.JSONClass GetChanges()
                {
                    return m_Changes;
                }

                public void UpdateLastBonusDay(HeroType type)
                {
                    // Uses ServerTime.GetCurrentDay, the same day source that CanGetBonusToday
                    // compares against.
                    var time = ServerTime.GetCurrentDay();
                    m_LastWin[(int) type] = time;
                    if (m_Changes == null)
                    {
                        m_Changes = new SimpleJSONExt.JSONClass();
                    }

                    m_Changes[StringBuffer.GetStringFromEnum(type)]["day"].AsInt = time;
                }

                public bool CanGetBonusToday(HeroType type)
                {
                    var key = (int)type;
                    int time;
                    // A missing entry leaves time at 0, so a hero type never rewarded can get the
                    // bonus unless the current day is 0.
                    m_LastWin.TryGetValue(key, out time);
                    var day = ServerTime.GetCurrentDay();
                    return day != time;
                }

                public SimpleJSONExt.JSONClass Serialize()
                {
                    var d = new SimpleJSONExt.JSONClass();

                    foreach (var p in m_LastWin)
                    {
                        // Keys use the enum's ToString name, which the constructor parses back
                        // through EnumHelper.
                        d[((HeroType)p.Key).ToString()]["day"].AsInt = p.Value;
                    }

                    return d;
                }
            }
        }
    }
}
