/*
 * A rating window that holds a bookmark manager of rating pages and keeps the open page in step
 * with server rating data. Awake subscribes to three callbacks: bookmark manager init, page open,
 * and rating history answer. OnEnable records the window type the window was shown under, and
 * BookManInit then overwrites m_WType with RatingManager and opens the page for the recorded type.
 * Each page open rescales and refreshes that page and asks RatingHistory for its rating type. The
 * answer comes back through HistoryAnswer, which re-enables the bookmark manager.
 */
using DorsaLor.Network.API;
using System;
using UnityEngine.UI;
using UnityEngine;

namespace FENNOVO
{
    public class GUICanvasRatingManager : GUICanvasWindow
    {
        //region INSPECTOR FIELDS

        public Text m_TopGuildsPVP;
        public Text m_TopGuildsPVE;
        public Text m_TopPlayersPVP;
        public Text m_TopPlayersPVE;
        public BookmarkManager m_BookMan;

        //endregion

        //region PRIVATE FIELDS
        
        private WindowType m_TempWType;

        //endregion
        //region METHODS
        
        public override void ScaleChange()
        {
           base.ScaleChange();
           // Every page is flagged to recalculate its scale before the manager is re-enabled, so
           // hidden pages pick up the new scale when next shown.
           for (int i = 0; i < m_BookMan.m_Bookmarks.Count; i++)
           {
               m_BookMan.m_Bookmarks[i].m_Window.SetRecalcScale();
           }
           UpdateBookMan();
        }

        //endregion
        //region INHERITED METHODS

        protected override void Awake()
        {
            base.Awake();
            m_BookMan.m_OnManagerInit += BookManInit;
            m_BookMan.m_OnBookmarkOpenClbck += PageChange;
            GUIEventManager.m_OnRatingHistoryAnswerClbck += HistoryAnswer;
        }

        public override void Localize()
        {
        }

        protected override void OnEnable()
        {            
            // This must run before BookManInit, which overwrites m_WType; otherwise the requested
            // page would be lost. A window already typed RatingManager passes WindowType.Count
            // instead.
            m_TempWType = (m_WType != WindowType.RatingManager) ? m_WType : WindowType.Count;

            // If the manager is not ready yet, BookManInit runs later through m_OnManagerInit,
            // which Awake subscribed.
            if (m_BookMan.Initialized)
            {
                BookManInit();
            }
        }

        private void BookManInit()
        {
            m_WType = WindowType.RatingManager;
            m_BookMan.Enable(m_TempWType);
        }

        private void PageChange()
        {
            GUICanvasTopRating cur = (m_BookMan.GetCurrPage() as GUICanvasTopRating);
            cur.ScaleChange();
            cur.UpdateContent();
            // The answer arrives asynchronously through HistoryAnswer, which redraws via
            // UpdateBookMan.
            GUIManager.m_Instance.m_RatingHistory.SendRequest(cur.m_RatingType);
        }

        private void HistoryAnswer(RatingHistory.RatingType rt)
        {
            UpdateBookMan();
        }

        private void UpdateBookMan()
        {
            // History answers can arrive while the window is closed, so nothing is re-enabled for
            // an inactive object.
            if (!gameObject.activeSelf)
            {
                return;
            }

            m_BookMan.Enable(WindowType.Count);
        }

        //endregion
        //region EVENT HANDLERS
        protected override void OnBtnExit()
        {
            CloseAndOpenPrev(true);
        }
        //endregion

    }
}
