/*
 * Drives a tabbed battle window whose tabs are bookmarks over planet history, arena history and
 * news. Start records the positions of those tabs before base setup, and opening a tab stores its
 * position. UpdateBooks then reopens either the tab for a requested window type or the last opened
 * one, one frame later. Disabling resets the remembered tab to the first.
 */
using System.Collections;
using UnityEngine;

namespace FENNOVO
{
    public class BattleBookmarkManager : BookmarkManager
    {
        int m_PlanetKey = -1;
        int m_ArenaKey = -1;
        int m_NewsKey = -1;

        protected override void Start()
        {
            // Finds the history tabs by their window types and the news tab by its window before
            // base setup. If several match, the last index wins.
            for (int i = 0; i < m_Bookmarks.Count; i++)
            {
                if (m_Bookmarks[i].m_Window is GUICanvasNews)
                {
                    m_NewsKey = i;
                }
                if (m_Bookmarks[i].m_Window.GetWinType() == GUICanvasWindow.WindowType.BattlePlanetHistory)
                {
                    m_PlanetKey = i;
                }
                if (m_Bookmarks[i].m_Window.GetWinType() == GUICanvasWindow.WindowType.BattleArenaHistory)
                {
                    m_ArenaKey = i;
                }
            }
            base.Start();
        }

        protected override void OnBookmarkOpen(int index)
        {
            // Remembered so UpdateBooks can reopen the same tab when no window type is given.
            m_LastKeyOn = index;
            base.OnBookmarkOpen(index);
        }

        protected override IEnumerator UpdateBooks(GUICanvasWindow.WindowType wtype = GUICanvasWindow.WindowType.Count)
        {
            // Waits for the end of the frame so the tabs are set up before one is opened.
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;

            if (wtype != GUICanvasWindow.WindowType.Count)
            {
                m_LastKeyOn = GetIndexByWType(wtype);
            }

            m_Bookmarks[m_LastKeyOn].OpenBookmark();
        }

        protected override int GetIndexByWType(GUICanvasWindow.WindowType wtype)
        {
            switch (wtype)
            {
                case GUICanvasWindow.WindowType.BattlePlanetHistory:
                    return m_PlanetKey;
                case GUICanvasWindow.WindowType.BattleArenaHistory:
                    return m_ArenaKey;
                case GUICanvasWindow.WindowType.News:
                    return m_NewsKey;
            }
            // Window types other than the three handled ones map to the first tab.
            return 0;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Runs after base teardown so the next showing starts on the first tab.
            m_LastKeyOn = 0;
        }
    }
}
