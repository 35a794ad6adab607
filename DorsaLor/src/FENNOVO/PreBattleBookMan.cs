/*
 * A bookmark manager for the pre-battle mode tabs, where each tab is a BookCtrToggle labelled by
 * battle type. When opened, it waits a frame and then opens the tab mapped from the requested
 * window type. When WindowType.Count is passed, it reopens the last tab instead. Every opened tab
 * index is stored in m_LastKeyOn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class PreBattleBookMan : BookmarkManager
    {
        public RectTransform m_RTransform;

        private List<BookCtrToggle> m_CtrBooks;

        protected override void Start()
        {
            m_CtrBooks = new List<BookCtrToggle>();
            for (int i = 0; i < m_Bookmarks.Count; i++)
            {
                // A bookmark that is not a BookCtrToggle is stored as null because of the as cast.
                m_CtrBooks.Add(m_Bookmarks[i] as BookCtrToggle);
            }
            base.Start();
        }

        public override void Localize()
        {
            for (int i = 0; i < m_Bookmarks.Count; i++)
            {
                // Tab index i is cast straight to BattleType, so the tab order must match that
                // enum's order.
                string text = LocalizationManager.GetBattleTypeLocalization((GUICanvasPreArena.BattleType)i);
                m_Bookmarks[i].SetText(text);
            }
        }

        protected override void OnBookmarkOpen(int index)
        {
            m_LastKeyOn = index;
            base.OnBookmarkOpen(index);
        }

        protected override IEnumerator UpdateBooks(GUICanvasWindow.WindowType wtype = GUICanvasWindow.WindowType.Count)
        {
            // Opening waits until the end of the frame, so the tab switch happens after that
            // frame's layout and initialization.
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;

                //При открытии окна должна будет встать закладка боев.
                if(wtype != GUICanvasWindow.WindowType.Count)
                {
                    // Count keeps m_LastKeyOn, so reopening the window restores the tab last
                    // opened.
                    m_LastKeyOn = GetIndexByWType(wtype);
                }
                m_Bookmarks[m_LastKeyOn].OpenBookmark();
        }

        protected override int GetIndexByWType(GUICanvasWindow.WindowType wtype)
        {
            switch(wtype)
            {
                case GUICanvasWindow.WindowType.PreArena:
                    return 0;
                case GUICanvasWindow.WindowType.PreBattleRoyal:
                    return 1;
                // Planet attack and revenge share tab 2; any other type falls back to tab 0.
                case GUICanvasWindow.WindowType.PrePlanetAttack:
                    return 2;
                case GUICanvasWindow.WindowType.PreRevenge:
                    return 2;
                default:
                    return 0;
            }
        }
    }
}
