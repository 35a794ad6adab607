/*
 * Shows the guild rating in a SmartScroll built from two JSON arrays in the rating history, the
 * top of the table and a lower slice. SetupScroll derives the row count, and OnElementChange maps
 * each row index back into one array, with one hidden gap row between them when the slices do not
 * connect. Content is rebuilt when the page updates or a guild rating answer arrives while the
 * page is active. Selecting a row opens the action panel for that guild.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public sealed class GUICanvasGuildRating : GUICanvasPage
    {
        public SmartScroll m_Scroll;
        [Header("Headers for localization")]
        public Text m_PlName;
        public Text m_PlSize;
        public Text m_PlGuildType;
        public Text m_PlScore;

        public CommonButton m_BtnRatingExplain;

        /// <summary>
        /// Zero when the slices are separated, else the overlap-plus-one count from SetupScroll;
        /// OnElementChange needs it to index the lower array.
        /// </summary>
        private int m_ConnectedCellsCount;

        /// <summary>
        /// Re-initialises the scroll after a scale change, with no offset.
        /// </summary>
        protected override void UpdateUIAfteScale()
        {
            base.UpdateUIAfteScale();
            m_Scroll.TryInit(GetCanParentScale(), 0f);
        }

        protected override void Awake()
        {
            base.Awake();
            m_WType = WindowType.GuildRating;
            m_Scroll.m_OnInitClbck += OnInitScroll;
            m_Scroll.m_OnElementChangeClbck += OnElementChange;
            m_Scroll.m_OnSetupSubscriptionClbck += OnSetupSubscription;
            m_BtnRatingExplain.m_OnBtnClickClbck += RatingExplain;
            GUIEventManager.m_OnRatingHistoryAnswerClbck += OnRatingHistory;
        }

        private void OnSetupSubscription(GameObject arg0)
        {
            PVPGuildInfo info = arg0.GetComponent<PVPGuildInfo>();
            if (info != null)
            {
                info.m_OnSelect += OnSelect;
            }
        }

        private void OnSelect(PVPGuildInfo obj)
        {
            GUIManager.m_Instance.ActionPanel.ShowActions(obj.GetComponent<RectTransform>(), PnlActions.BubbleType.Everywhere, null, obj.GuildId, obj.GuildType, obj.GuildName, true, true);
        }

        public override void Localize()
        {
            base.Localize();
            m_PlName.text = LocalizationManager.GetLocalization("win_name");
            m_PlSize.text = LocalizationManager.GetLocalization("win_cap");
            m_PlGuildType.text = LocalizationManager.GetLocalization("win_glt");
            m_PlScore.text = LocalizationManager.GetLocalization("win_scr");
        }

        /// <summary>
        /// Does nothing until the scroll is initialised; OnInitScroll then performs the setup.
        /// </summary>
        public override void UpdateContent()
        {
            if (m_Scroll.isInitialized())
            {
                SetupScroll();
            }
        }

        /// <summary>
        /// Only guild rating answers matter, and only while this page's object is active.
        /// </summary>
        private void OnRatingHistory(RatingHistory.RatingType rt)
        {
            if (!gameObject.activeSelf || rt != RatingHistory.RatingType.Guilds) return;
            UpdateContent();
        }

        private void RatingExplain(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) => {
                if (allow) GUIManager.m_Instance.OpenWindow(GUICanvasWindow.WindowType.RatingExplain);
            }, true);
        }

        private void OnInitScroll()
        {
            m_Scroll.TryInit(GetCanParentScale(), 0f);
            SetupScroll();
        }

        /// <summary>
        /// Examples with top positions 1..10: lower 11..15 gives connected 11 − 11 + 1 = 1 and 10 +
        /// 5 + 1 − 1 = 15 rows. Lower 9..13 gives 3 and 13 rows. Lower 50..54 gives 0 and 16 rows,
        /// one being the gap row. A null top array gives 0 rows, and a null lower array gives the
        /// top count.
        /// </summary>
        private void SetupScroll()
        {
            SimpleJSONExt.JSONArray histArrayTop = GUIManager.m_Instance.m_RatingHistory.GiveHistory(RatingHistory.RatingType.Guilds, true);
            SimpleJSONExt.JSONArray histArrayDown = GUIManager.m_Instance.m_RatingHistory.GiveHistory(RatingHistory.RatingType.Guilds, false);
            m_ConnectedCellsCount = 0;
            int count = 0;
            if (histArrayTop != null)
            {
                count = histArrayTop.Count;
                if (histArrayDown != null)
                {
                    if (histArrayDown.Count > 0)
                    {
                        int downFirstPos = histArrayDown[0]["pos"].AsInt;
                        int topLastPos = histArrayTop[histArrayTop.Count - 1]["pos"].AsInt;
                        if (downFirstPos <= topLastPos + 1)
                        {
                            m_ConnectedCellsCount = (topLastPos + 1 - downFirstPos + 1);
                        }
                    }
                    count = count + (histArrayDown.Count + 1 - m_ConnectedCellsCount) ;
                }
            }
            m_Scroll.Setup(count, PrefabUnsorted.LeagueGuildInfo);
        }

        /// <summary>
        /// Matches SetupScroll. When the slices connect, the first lower entry shown is
        /// m_ConnectedCellsCount − 1, so overlapping positions are skipped; with 3, index 10 reads
        /// the lower array's element 2. Otherwise index top.Count is the gap row, deactivated and
        /// unparsed, and the next index reads lower element 0.
        /// </summary>
        private void OnElementChange(GameObject go, int index)
        {
            PVPGuildInfo info = go.GetComponent<PVPGuildInfo>();
            if (info != null)
            {
                SimpleJSONExt.JSONArray histArrayTop = GUIManager.m_Instance.m_RatingHistory.GiveHistory(RatingHistory.RatingType.Guilds, true);
                SimpleJSONExt.JSONArray histArrayDown = GUIManager.m_Instance.m_RatingHistory.GiveHistory(RatingHistory.RatingType.Guilds, false);
                SimpleJSONExt.JSONClass particularHistory = null;
                if (index < histArrayTop.Count)
                {
                    particularHistory = histArrayTop[index].AsObject;
                }
                else if (m_ConnectedCellsCount != 0)
                {
                    particularHistory = histArrayDown[index - histArrayTop.Count + (m_ConnectedCellsCount - 1)].AsObject;
                }
                else if (index == histArrayTop.Count)
                {
                    info.gameObject.SetActive(false);
                }
                else
                {
                    particularHistory = histArrayDown[index - (histArrayTop.Count+1)].AsObject;
                }
                if (particularHistory != null)
                {
                    info.ParseJson(particularHistory);
                    info.gameObject.SetActive(true);
                }
            }
        }
    }
}
