/*
 * Keeps the player's arena and planet battle logs, requested from the server and parsed into story
 * objects. SendRequest sends at most one request per history kind until ClearData, because the
 * reply handlers mark a kind as requested whether or not the server reported an error. Each
 * successful reply is parsed into stories, and a story is skipped if its id is already held.
 * Stories are filed into arena, planet-attack or planet-defense lists, each kept sorted newest
 * first. The newest defense time is compared with a per-player time saved in player prefs to
 * decide whether fresh defense logs should be shown, and SaveTime moves that mark forward.
 */
using SimpleJSONExt;
using System;
using System.Collections.Generic;
using UnityEngine;
using DorsaLor.Scripts;

namespace FENNOVO
{
    public class BattleHistory
    {
        /// <summary>
        /// Server-side history kinds; their values index m_RequestStatus and m_FirstTimeHistory.
        /// </summary>
        public enum HisType
        {
            Planet,
            Arena
        }

        /// <summary>
        /// Local list kinds; their values index m_History, and planet stories are split into attack
        /// and defense by who attacked.
        /// </summary>
        public enum LocalHisType
        {
            Arenas,
            PlAttack,
            PlDefense
        }

        /// <summary>
        /// Request lifecycle for each kind; only AllowRequest lets SendRequest go ahead.
        /// </summary>
        enum HisReqType
        {
            AllowRequest = 0,
            Requested = 1,
            RequestInProcess = 2
        }

        /// <summary>
        /// Base for one logged battle: it keeps the raw JSON and its id, then lets subclasses pull
        /// their fields out through FillData, which runs inside the base constructor after both are
        /// set.
        /// </summary>
        public class Story
        {
            protected string m_Id;
            protected JSONClass _JSon;
            /// <summary>
            /// Battle time filled in by subclasses; the lists are sorted on it in descending order.
            /// </summary>
            public long m_Time;

            public Story(JSONClass json)
            {
                JSon = json;
                m_Id = json["id"];
                FillData();
            }

            public string Id
            {
                get { return m_Id; }
                private set { m_Id = value; }
            }

            public JSONClass JSon
            {
                get { return _JSon; }
                private set { _JSon = value; }
            }

            protected virtual void FillData()
            {
            }
        }

        public class PlanetStory : Story
        {
            public int m_Percentage;
            public int m_Stars;
            public int m_Duration;

            public int m_Gold;
            public int m_Magic;

            public JSONClass m_Attacker;
            public JSONClass m_Defender;
            public string m_RevengeId;
            public string m_OriginalId;

            public PlanetStory(JSONClass json) : base(json)
            {
            }

            public bool WasRevenged()
            {
                return !string.IsNullOrEmpty(m_RevengeId);
            }

            public bool IsRevenge()
            {
                return !string.IsNullOrEmpty(m_OriginalId);
            }

            /// <summary>
            /// Reads the stats and the optional revenge links; the two id strings stay null when
            /// their keys are absent, so WasRevenged and IsRevenge then return false.
            /// </summary>
            protected override void FillData()
            {
                m_Percentage = _JSon["damagepercentage"].AsInt;
                m_Stars = _JSon["stars"].AsInt;
                m_Duration = _JSon["duration"].AsInt;
                m_Gold = _JSon["gold"].AsInt;
                m_Magic = _JSon["magic"].AsInt;
                m_Time = _JSon["time"].AsLong;
                m_RevengeId = (string)(_JSon.ContainsKey("revengeId") ? _JSon["revengeId"] : null);
                m_OriginalId = (string)(_JSon.ContainsKey("originalId") ? _JSon["originalId"] : null);

                // Expects "teams" to hold the attacker at index 0 and the defender at index 1,
                // each an object keyed by player id.
                JSONArray array = _JSon["teams"].AsArray;

                m_Attacker = array[0].AsObject;
                m_Defender = array[1].AsObject;
                // Replaces each team object with its inner value and copies the key into that
                // value's "id" field; with one entry per team, m_Attacker becomes that player's
                // data plus "id", and with more entries the last one enumerated would win.
                foreach (KeyValuePair<string, JSONNode> f in m_Attacker)
                {
                    m_Attacker = f.Value.AsObject;
                    m_Attacker["id"] = f.Key;
                }
                foreach (KeyValuePair<string, JSONNode> f in m_Defender)
                {
                    m_Defender = f.Value.AsObject;
                    m_Defender["id"] = f.Key;
                }
            }
        }

        public class ArenaStory : Story
        {
            public int m_Duration;
            public string m_ArenaName;
            public int m_Winner;
            public int[] m_Scores;
            public int m_MyTeamNum;

            public JSONClass m_MyPlayer;
            public JSONArray m_Teams;

            public ArenaStory(JSONClass json) : base(json)
            {
            }

            protected override void FillData()
            {
                m_Time = _JSon["time"].AsLong;
                m_ArenaName = _JSon["scene"];
                m_Winner = _JSon["win"].AsInt;

                // Copies the per-team scores into a plain array of the same length.
                JSONArray scoresArr = _JSon["scores"].AsArray;
                m_Scores = new int[scoresArr.Count];
                for (int i = 0; i < m_Scores.Length; i++)
                {
                    m_Scores[i] = scoresArr[i].AsInt;
                }

                m_Teams = _JSon["teams"].AsArray;
                m_MyTeamNum = -1;
                // Searches every team for the local character, comparing ids after both pass
                // through GameManager.GetPlayerId; the first match sets the team index and the
                // player's own data, and the outer break ends the search.
                for (int i = 0; i < m_Teams.Count; i++)
                {
                    foreach(KeyValuePair<string, JSONNode> data in m_Teams[i].AsObject)
                    {
                        if(string.Equals(GameManager.GetPlayerId(data.Key), GameManager.GetPlayerId(GUIManager.m_MyGameManager.m_MyPlayer.m_CharacterId)))
                        {
                            m_MyTeamNum = i;
                            m_MyPlayer = data.Value.AsObject;
                            break;
                        }                        
                    }

                    if(m_MyTeamNum!=-1)
                    {
                        break;
                    }
                }

                // Falls back to the first team when the local character is in none, leaving
                // m_MyPlayer unset.
                if (m_MyTeamNum == -1)
                {
                    m_MyTeamNum = 0;
                }

            }
        }

        /// <summary>
        /// Indexed by HisType: whether a request for that kind may be sent, is pending, or has been
        /// answered.
        /// </summary>
        HisReqType[] m_RequestStatus;

        List<Story>[] m_History;
        /// <summary>
        /// Indexed by HisType; true until the first successful reply for that kind.
        /// </summary>
        private bool[] m_FirstTimeHistory;

        private bool m_ShowBattleHistory = true;

        /// <summary>
        /// Time of the newest defense log already acknowledged, persisted per player id.
        /// </summary>
        long _LastPlanetTime;

        private long m_LastPlanetTime
        {
            get { return _LastPlanetTime; }
            set { _LastPlanetTime = value; }
        }

        public long m_LastArenaTime = 0;

        string m_PlayerId;

        /// <summary>
        /// Subscribes to both history reply events, sizes the arrays from the enum counts (two
        /// request slots, three lists), and loads the acknowledged defense time for the current
        /// landlord.
        /// </summary>
        public BattleHistory()
        {
            GUIEventManager.m_OnBattleHistoryClbck += BattleHistoryAnswer;
            GUIEventManager.m_OnPlanetAttackHistoryClbck += PlanetAttackHistoryAnswer;
            int typeResLength = Enum.GetNames(typeof(HisType)).Length;
            m_RequestStatus = new HisReqType[typeResLength];
            ResetRequestStatus();

            int historyLength = Enum.GetNames(typeof(LocalHisType)).Length;
            m_History = new List<Story>[historyLength];
            for (int i = 0; i < m_History.Length; i++)
            {
                m_History[i] = new List<Story>();
            }

            m_FirstTimeHistory = new bool[typeResLength];
            ResetFirstTimes();

            SetShowBattleHistory(true);

            m_PlayerId = GUIManager.m_MyGameManager.m_LandLord.PlayerId;

            LoadTime();
        }

        public void SetShowBattleHistory(bool show)
        {
            m_ShowBattleHistory = show;
        }

        void ResetRequestStatus()
        {
            SetRequestStatus(HisType.Arena, HisReqType.AllowRequest);
            SetRequestStatus(HisType.Planet, HisReqType.AllowRequest);
        }

        void SetRequestStatus(HisType hisType, HisReqType rType)
        {
            int eInt = (int)hisType;
            // Kinds outside the array are ignored.
            if (m_RequestStatus.Length > eInt)
            {
                m_RequestStatus[eInt] = rType;
            }
        }

        bool isFirstTime(HisType hisType)
        {
            int eInt = (int)hisType;
            if (m_FirstTimeHistory.Length > eInt)
            {
                return m_FirstTimeHistory[eInt];
            }
            // Kinds outside the array count as never answered.
            return true;
        }

        public void SendRequest(HisType hisType)
        {
            if (!AllowSendRequest(hisType))
            {
                return;
            }

            // Marked before the call so that a second SendRequest made while waiting is refused.
            SetRequestStatus(hisType, HisReqType.RequestInProcess);

            bool ft = isFirstTime(hisType);

            switch (hisType)
            {
                case HisType.Arena:
                    SendArenaRequest(ft);
                    break;
                case HisType.Planet:
                    SendPlanetRequest(ft);
                    break;
            }
        }

        bool AllowSendRequest(HisType hisType)
        {
            int eInt = (int)hisType;
            if (m_RequestStatus.Length > eInt)
            {
                HisReqType rType = m_RequestStatus[eInt];
                // Both RequestInProcess and Requested block further requests; only
                // ResetRequestStatus, called through ClearData, reopens them.
                return rType == HisReqType.AllowRequest;
            }
            return false;
        }

        void SendPlanetRequest(bool firstTime)
        {
            if (firstTime)
            {
                GUIManager.m_MyGameManager.m_RequestManager.GetPlanetAttackHistory();
            }
            else
            {
                GUIManager.m_MyGameManager.m_RequestManager.GetPlanetAttackHistory();
            }
        }

        void SendArenaRequest(bool firstTime)
        {
            if (firstTime)
            {
                GUIManager.m_MyGameManager.m_RequestManager.GetBattleHistory();
            }
            else
            {
                GUIManager.m_MyGameManager.m_RequestManager.GetBattleHistory();
            }
        }

        public List<Story> GiveHistory(LocalHisType hisType)
        {
            return m_History[(int)hisType];
        }

        /// <summary>
        /// Lists are kept newest first, so index 0 holds the latest defense; for example, a saved
        /// time of 1000 and a newest defense at 1200 count as fresh, while 1200 against 1200 does
        /// not.
        /// </summary>
        bool AnyFreshPlanetDefenseLogs()
        {
            if (m_History[(int)LocalHisType.PlDefense].Count > 0)
            {
                return m_LastPlanetTime < m_History[(int)LocalHisType.PlDefense][0].m_Time;
            }
            return false;
        }

        /// <summary>
        /// True only when there are unacknowledged defenses and showing has not been turned off
        /// through SetShowBattleHistory.
        /// </summary>
        public bool ShowBattleHistory()
        {
            return AnyFreshPlanetDefenseLogs() && m_ShowBattleHistory;
        }

        /// <summary>
        /// A reply counts as failed only when it has a "status" field equal to "error"; a reply
        /// without that field is treated as a success.
        /// </summary>
        bool CheckError(JSONClass json)
        {
            return (json.ContainsKey("status") && ((string)json["status"]).Equals("error"));
        }

        void BattleHistoryAnswer(JSONClass json)
        {
            bool error = CheckError(json);
            HandleResponse(json, error, HisType.Arena);
        }
        
        void PlanetAttackHistoryAnswer(JSONClass json)
        {
            bool error = CheckError(json);
            HandleResponse(json, error, HisType.Planet);
        }

        void HandleResponse(JSONClass json, bool error, HisType hisType)
        {
            // Set to Requested even on error, so a failed request is not retried until ClearData.
            SetRequestStatus(hisType, HisReqType.Requested);
            if (!error)
            {
                // The first-time flag is cleared before parsing, and listeners are notified only
                // after the new stories are stored.
                SetFirstTime(hisType);

                ParseData(json, hisType);

                GUIEventManager.OnBattleHistoryAnswer(hisType);
            }
        }

        void SetFirstTime(HisType hisType)
        {
            int eInt = (int)hisType;
            if (m_FirstTimeHistory.Length > eInt)
            {
                m_FirstTimeHistory[eInt] = false;
            }
        }

        /// <summary>
        /// Looks the id up in the list or lists for that kind: only Arenas for arena, and both
        /// PlAttack and PlDefense for planet, since planet stories may land in either.
        /// </summary>
        bool HaveStory(string id, HisType hisType)
        {
            int s = 0;
            int f = 0;

            if (hisType == HisType.Arena)
            {
                s = (int)LocalHisType.Arenas;
                f = (int)LocalHisType.Arenas;
            }
            else
            {
                s = (int)LocalHisType.PlAttack;
                f = (int)LocalHisType.PlDefense;
            }

            for (int j = s; j <= f; j++)
            {
                for (int i = 0; i < m_History[j].Count; i++)
                {
                    if (string.Equals(m_History[j][i].Id, id))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        void ParseData(JSONClass json, HisType htype)
        {
            int typeInt = (int)htype;
            // Each entry of value.results is one battle; entries whose id is already stored are
            // skipped, so repeated replies do not duplicate stories.
            JSONArray results = json["value"]["results"].AsArray;
            for (int i = 0; i < results.Count; i++)
            {
                string id = results[i]["id"];
                if (!HaveStory(id, htype))
                {
                    JSONClass sData = results[i].AsObject;
                    AddStory(htype, sData);
                }
            }
        }

        void AddStory(HisType hisType, JSONClass json)
        {
            if (json == null)
                return;

            Story story = null;
            int historyId = 0;
            // Arena stories go to Arenas; a planet story goes to PlAttack when its attacker id
            // equals the landlord's player id, and to PlDefense otherwise.
            if (hisType == HisType.Arena)
            {
                story = new ArenaStory(json);
                historyId = (int)LocalHisType.Arenas;
            }
            else
            {
                PlanetStory planetStory = new PlanetStory(json);
                story = planetStory;
                string attackerId = planetStory.m_Attacker["id"];
                if (string.Equals(attackerId, GUIManager.m_MyGameManager.m_LandLord.PlayerId))
                {
                    historyId = (int)LocalHisType.PlAttack;
                }
                else
                {
                    historyId = (int)LocalHisType.PlDefense;
                }
            }        

            m_History[historyId].Add(story);

            // The whole list is resorted after each insert, descending by m_Time, which keeps
            // index 0 the newest for the fresh-defense checks.
            m_History[historyId].Sort((Story s1, Story s2) => s2.m_Time.CompareTo(s1.m_Time));
        }

        /// <summary>
        /// Moves the acknowledged mark up to the newest defense time and writes it to player prefs;
        /// the mark never moves backwards.
        /// </summary>
        public void SaveTime()
        {
            if (m_History[(int)LocalHisType.PlDefense].Count > 0 && m_History[(int)LocalHisType.PlDefense][0].m_Time > m_LastPlanetTime)
            {
                m_LastPlanetTime = m_History[(int)LocalHisType.PlDefense][0].m_Time;
                PlayerPrefsHelper.SaveBattleHistoryLastDefenseTime(m_PlayerId, m_LastPlanetTime);
            }        
        }

        void LoadTime()
        {
            string timeStr = PlayerPrefsHelper.LoadBattleHistoryLastDefenseTime(m_PlayerId);
            long time = 0;
            // An empty or unparsable saved value leaves the time at 0, so every stored defense
            // then counts as fresh.
            long.TryParse(timeStr, out time);
            m_LastPlanetTime = time;
        }

        /// <summary>
        /// When the landlord has changed, switches to that player's saved time and resets the
        /// first-time flags; in every case it then empties all lists, reopens requests and
        /// re-enables showing.
        /// </summary>
        public void ClearData()
        {
            if(!string.Equals(m_PlayerId, GUIManager.m_MyGameManager.m_LandLord.PlayerId))
            {
                m_PlayerId = GUIManager.m_MyGameManager.m_LandLord.PlayerId;
                LoadTime();
                ResetFirstTimes();
            }

            ClearHistory();
            ResetRequestStatus();
            SetShowBattleHistory(true);
        }

        void ClearHistory()
        {
            for (int i = 0; i < m_History.Length; i++)
            {
                m_History[i].Clear();
            }
        }

        void ResetFirstTimes()
        {
            for (int i = 0; i < m_FirstTimeHistory.Length; i++)
            {
                m_FirstTimeHistory[i] = true;
            }
        }

        /// <summary>
        /// Logs the ids of the arena list only, since index 0 is LocalHisType.Arenas.
        /// </summary>
        void PrintHistory()
        {
            for (int i = 0; i < m_History[0].Count; i++)
            {
                Debug.Log("history data: " + m_History[0][i].Id);
            }
        }
    }
}
