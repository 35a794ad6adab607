/*
 * Hosts rating and league pages behind a BookmarkManager. Each enable requests fresh league
 * history, guild and player rating history and league change data, then enables the manager at
 * once or from its init callback if it is not ready yet. Opening a bookmark rescales and refreshes
 * its page. Back and Exit act only when the button-click callback allows.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUICanvasBattleActivities : GUICanvasFloat
    {
        public BookmarkManager m_BookMan;
        public CommonButton m_BtnEscape;

        /// <summary>
        /// The window type found in m_WType at enable time if it differs from BattleActivities,
        /// otherwise WindowType.Count; passed to the manager as the page to enable.
        /// </summary>
        private WindowType m_TempWType;

        /// <summary>
        /// Every existing bookmark window is flagged for scale recalculation before the manager is
        /// re-enabled with WindowType.Count.
        /// </summary>
        public override void ScaleChange()
        {
            base.ScaleChange();
            for (int i = 0; i < m_BookMan.m_Bookmarks.Count; i++)
            {
                if (m_BookMan.m_Bookmarks[i].m_Window != null)
                {
                    m_BookMan.m_Bookmarks[i].m_Window.SetRecalcScale();
                }
            }
            UpdateBookMan();
        }

        protected override void Awake()
        {
            base.Awake();
            m_BtnBack.onClick.AddListener(Back);
            m_BtnEscape.onClick.AddListener(OnBtnExit);
            m_BookMan.m_OnManagerInit += BookManInit;
            m_BookMan.m_OnBookmarkOpenClbck += PageChange;
        }

        public override void Localize()
        {

        }

        protected override void OnEnable()
        {
            base.OnEnable();
            GUIManager.m_Instance.m_LeagueHistory.SendRequest();
            GUIManager.m_Instance.m_RatingHistory.SendRequest(RatingHistory.RatingType.Guilds);
            GUIManager.m_Instance.m_RatingHistory.SendRequest(RatingHistory.RatingType.Players);
            GUIManager.m_Instance.LeagueChange.SendRequest();
            // Read before BookManInit overwrites m_WType, so a type set on this window before
            // enabling reaches the manager.
            m_TempWType = m_WType != WindowType.BattleActivities ? m_WType : WindowType.Count;
            if (m_BookMan.Initialized)
            {
                BookManInit();
            }
        }

        private void BookManInit()
        {
            m_WType = WindowType.BattleActivities;
            m_BookMan.Enable(m_TempWType);
        }

        private void PageChange()
        {
            GUICanvasPage page = m_BookMan.GetCurrPage();
            if (page != null)
            {
                page.ScaleChange();
                page.UpdateContent();
            }
        }

        private void UpdateBookMan()
        {
            m_BookMan.Enable(WindowType.Count);
        }

        /// <summary>
        /// If the parent window's base type is a scene window, the return runs through the wait
        /// window's blur, which reopens that window with its scene. Any other parent, or none, goes
        /// to the previous window.
        /// </summary>
        protected override void Back()
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {
                    GUICanvasWindow win = m_Parent as GUICanvasWindow;
                    if (win != null)
                    {
                        GUICanvasWindow.WindowType baseWType = GUICanvasWindow.GetBaseWType(win.m_WType);
                        if (GUIManager.isSceneWindow(baseWType))
                        {
                            UnityEngine.Events.UnityAction action = () => {
                                GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene(true, win.m_WType);
                            };
                            GUIManager.m_Instance.m_WinWait.SwitchBlur(true, action);
                        }
                        else
                        {
                            CloseAndOpenPrev();
                        }
                    }
                    else
                    {
                        CloseAndOpenPrev();
                    }
                }
            }, true);
        }

        /// <summary>
        /// Exit goes to the Planet window rather than the previous one.
        /// </summary>
        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick((bool allow) => {
                if (allow) GUIManager.m_Instance.CloseAndOpenInitialOrSpecified(WindowType.Planet);
            }, true);
        }
    }
}
