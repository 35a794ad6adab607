/*
 * Shows a user's ban history: the name typed in the input field is sent as a bans-history request.
 * The results come back through the search-results event as JSON. Each entry is turned into a
 * BanInfo with a local, formatted date. The list is stored in m_Bans, and the scroll is set up
 * with its count. The scroll fills each visible row by index from that list.
 */
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUICanvasBans : GUICanvasWindow
    {
        public WiseScroll m_Scroll;
        public InputField m_CharName;
        public Button m_BtnSearch;
        public Button m_BtnGlobalUnban;
        public Button m_BtnGuildUnban;
        
        /// <summary>
        /// Backing list for the scroll; it is replaced wholesale on every result and indexed
        /// directly by ScrollElementChange.
        /// </summary>
        List<BanInfo> m_Bans = new List<BanInfo>();
        
        protected override void Awake()
        {
            m_WType = WindowType.Bans;
            base.Awake();

            m_Scroll.AddInitListener(ScrollInit);
            m_BtnSearch.onClick.AddListener(SearchCharBans);
            GUIEventManager.AddSearchUserBansHistoryResultsListener(BansSearchResults);
            m_CharName.onEndEdit.AddListener(id =>
            {
                // The search runs only if Return or keypad Enter was pressed that frame, so
                // leaving the field by clicking elsewhere does not search.
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                    SearchCharBans();
            });
        }

        public override void Localize()
        {
            
        }

        void SearchCharBans()
        {
            string name = m_CharName.text; 
            Debug.LogError("id: " + name);
            // The callback here only logs the response; m_Bans is filled by BansSearchResults,
            // registered in Awake for the search-results event.
            GUIManager.m_MyGameManager.m_RequestManager.GetUserBansHistory(name, (request) =>
            {
                Debug.Log("SearchCharBans: " + request.m_Responce);
            });
        }

        void BansSearchResults(JSONClass data)
        {
            Debug.LogError("data: " + data);

            var history = data["history"].AsArray;
            
            // Clearing first means a search with an empty history array leaves the scroll with
            // zero rows.
            m_Bans.Clear();

            foreach (JSONClass ban in history)
            {
                Debug.LogError("ban: " + ban);
                string admin = ban["admin"];
                long date = ban["date"].AsLong;
                // The date field is taken as milliseconds since the Unix epoch in UTC, then
                // converted to local time and formatted day/month/year, with no leading zeros on
                // day or month.
                System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                System.DateTime localDateTime = dateTime.AddMilliseconds(date).ToLocalTime ();
                int duration = ban["duration"].AsInt;
                string name = ban["name"];
                string reason = ban["reason"];
                BanInfo banInfo = new BanInfo(admin, name, string.Format("{0:d/M/yyyy}", localDateTime), reason, duration);
                m_Bans.Add(banInfo);
            }

            SetupScroll();

            Debug.LogError("data: " + (string)data);
        }

        void ScrollInit()
        {
            // The element callback is attached once the scroll reports it is initialized, and then
            // the current list is shown.
            m_Scroll.m_OnElementChangeClbck += ScrollElementChange;
            SetupScroll();
        }

        void ScrollElementChange(GameObject gobj, int index)
        {
            // Rows without a UserBansInfo component are left untouched; index is used as-is into
            // m_Bans, whose count was given to Setup.
            UserBansInfo uInfo = gobj.GetComponent<UserBansInfo>();
            if (uInfo != null)
            {
                uInfo.Init(m_Bans[index]);
            }
        }

        void SetupScroll()
        {
            Debug.Log("m_Bans.Count: " + m_Bans.Count);
            m_Scroll.Setup(m_Bans.Count);
        }
    }
    
    /// <summary>
    /// Read-only record for one ban; the date is stored as the already formatted string, and
    /// duration is kept as the raw int from the JSON.
    /// </summary>
    public class BanInfo
    {
        readonly string m_Name;
        readonly string m_Date;
        readonly string m_Reason;
        readonly int m_Duration;
        readonly string m_Admin;

        public BanInfo(string admin, string name, string date, string reason, int duration)
        {
            m_Admin = admin;
            m_Name = name;
            m_Date = date;
            m_Duration = duration;
            m_Reason = reason;
        }

        public string GetName()
        {
            return m_Name;
        }

        public string GetReason()
        {
            return m_Reason;
        }

        public int GetDuration()
        {
            return m_Duration;
        }

        public string GetAdmin()
        {
            return m_Admin;
        }

        public string GetDate()
        {
            return m_Date;
        }
    }
}
