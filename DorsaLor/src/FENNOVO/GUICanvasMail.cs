/*
 * Hosts the mail window, whose pages are switched by a bookmark manager. On enable it records
 * which window type was requested. Once the bookmark manager is initialized, either at once or
 * through its init callback, it sets its own type to Mail and opens that bookmark. It forwards
 * per-frame updates to the current page and refreshes the bookmarks after a scale change or a
 * reward claim. Both the back action and the exit button close the window and return to the
 * previous one.
 */
using UnityEngine.UI;
using DorsaLor.Mail;

namespace FENNOVO
{
    public class GUICanvasMail : GUICanvasFloat
    {
        public CommonButton m_BtnEscape;

        public MailBookmarkManager m_BookMan;

        private GUICanvasWindow.WindowType m_TempWType;

        public override void ScaleChange()
        {
            base.ScaleChange();

            // Bookmarks without a window are skipped; the rest are marked for rescaling before the
            // manager is re-enabled.
            for (int i = 0; i < m_BookMan.m_Bookmarks.Count; i++)
            {
                if (m_BookMan.m_Bookmarks[i].m_Window == null)
                {
                    continue;
                }

                m_BookMan.m_Bookmarks[i].m_Window.SetRecalcScale();
            }

            UpdateBookMan();
        }

        protected override void Awake()
        {
            base.Awake();
            m_BtnEscape.onClick.AddListener(OnBtnExit);

            m_BookMan.m_OnManagerInit += BookManInit;
            m_BookMan.m_OnBookmarkOpenClbck += PageChange;

            GUIEventManager.m_OnClaimRewardClbck += RewardClaimResponse;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // m_WType still holds the type the window was opened with. If that is Mail itself,
            // WindowType.Count is passed to the manager instead.
            m_TempWType = m_WType != WindowType.Mail ? m_WType : WindowType.Count;
            // When the manager is not yet initialized, its m_OnManagerInit callback runs
            // BookManInit later.
            if (m_BookMan.Initialized)
            {
                BookManInit();
            }
        }

        public override void UpdateObject(float time)
        {
            GUICanvasPage tempPage = m_BookMan.GetCurrPage();
            if (tempPage != null && tempPage.isUpdateAllowed())
            {
                tempPage.UpdateObject(time);
            }
        }

        private void BookManInit()
        {
            m_WType = WindowType.Mail;
            m_BookMan.Enable(m_TempWType);
        }

        private void PageChange()
        {
            GUICanvasPage tempPage = m_BookMan.GetCurrPage();
            if (tempPage != null)
            {
                tempPage.ScaleChange();
                tempPage.UpdateContent();
            }
        }

        private void RewardClaimResponse(MailMessage message)
        {
            UpdateBookMan();
        }

        private void UpdateBookMan()
        {
            // Skipped while the window object is inactive; OnEnable re-enables the manager when
            // the window returns.
            if (!gameObject.activeSelf)
            {
                return;
            }

            m_BookMan.Enable(WindowType.Count);
        }

        protected override void Back()
        {
            // The close runs only when the click callback reports allow as true.
            GUIManager.m_Instance.ButtonClick((allow) => 
            {
                if (allow)
                {
                    CloseAndOpenPrev(true);
                }
            }, true);
        }

        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick((allow) => 
            {
                if (allow)
                {
                    CloseAndOpenPrev(true);
                }
            }, true);
        }
    }
}
