/*
 * Shows the account-transfer result dialog. Without a conflict it shows a single OK button. With a
 * conflict it offers two region buttons, and after a pick it shows a warning that names the chosen
 * and the other region. SendData must run before the window is enabled, because OnEnable
 * immediately builds the first view from the conflict flag. Both click handlers act only when
 * GUIManager.ButtonClick reports allow as true. m_Warning records which step is showing, so the
 * same two buttons mean different things at each step. The callback receives the chosen region id,
 * or null when there was no conflict.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUICanvasAccTransfer : GUICanvasDialogBox
    {
        public Text m_Header;
        public Text m_Message;
        public IcoTextButton m_BtnLeft;
        public IcoTextButton m_BtnRight;

        /// <summary>
        /// Localized texts filled by Localize; c_Europe and c_Asia label the two buttons in the
        /// conflict view, and c_AccountWarning is the format string for the confirmation step.
        /// </summary>
        string c_Europe;
        string c_Asia;
        string c_AccountConflict;
        string c_AccountNoConflict;
        string c_AccountWarning;
        string c_Back;
        string c_Notification;

        /// <summary>
        /// Stored by SendData and invoked right before the window closes from the left button.
        /// </summary>
        UnityEngine.Events.UnityAction<string> m_Callback;

        /// <summary>
        /// Picks the layout family: true gives the two-region choice and its confirmation step,
        /// false gives a single OK button that reports null.
        /// </summary>
        bool m_NeedToResolveAccConflict = false;
        bool m_Warning = false;
        /// <summary>
        /// Always set in pairs by the region buttons, e.g. the left button stores "eu-west" and
        /// "asia"; the raw ids go to the warning format string in that order.
        /// </summary>
        string m_SelectedRegion;
        string m_ForgotRegion;


        protected override void Awake()
        {
            m_WType = WindowType.AccTransfer;
            base.Awake();

            m_BtnLeft.m_OnBtnClickClbck += LeftClick;
            m_BtnRight.m_OnBtnClickClbck += RightClick;
        }

        public override void Localize()
        {
            c_Europe = LocalizationManager.GetServerLocalization("eu-west", false);
            c_Asia = LocalizationManager.GetServerLocalization("asia", false);
            c_Back = LocalizationManager.GetLocalization("win_bck");
            c_Notification = LocalizationManager.GetLocalization("win_ntf");
            c_AccountNoConflict = LocalizationManager.GetLocalization("w_at_ncf");
            c_AccountConflict = LocalizationManager.GetLocalization("w_at_cf");
            c_AccountWarning = LocalizationManager.GetLocalization("win_at_w");
        }

        /// <summary>
        /// Every enable restarts at the first step, so reopening the window drops a half-finished
        /// choice; the stored region pair is overwritten before the warning can show again.
        /// </summary>
        protected override void OnEnable()
        {
            ChangeView(false);
        }

        private void ChangeView(bool showWarning)
        {
            m_Warning = showWarning;
            if (m_Warning)
            {
                if (m_NeedToResolveAccConflict)
                {
                    m_Header.text = LocalizationManager.c_Warn;
                    // The region ids are inserted as stored, not as the localized names used on
                    // the buttons.
                    m_Message.text = string.Format(c_AccountWarning, m_SelectedRegion, m_ForgotRegion);
                    m_BtnLeft.Hide(false);
                    m_BtnRight.Hide(false);
                    m_BtnLeft.SetText(LocalizationManager.c_Ok);
                    m_BtnRight.SetText(c_Back);
                }
            }
            else if (m_NeedToResolveAccConflict)
            {
                m_Header.text = c_Notification;
                m_Message.text = c_AccountConflict;
                m_BtnLeft.Hide(false);
                m_BtnRight.Hide(false);
                m_BtnLeft.SetText(c_Europe);
                m_BtnRight.SetText(c_Asia);
            }
            else
            {
                m_Header.text = c_Notification;
                m_Message.text = c_AccountNoConflict;
                m_BtnLeft.Hide(false);
                // The right button is hidden here, so RightClick never runs its conflict-only
                // branch in this layout.
                m_BtnRight.Hide(true);
                m_BtnLeft.SetText(LocalizationManager.c_Ok);
            }
        }

        /// <summary>
        /// In the choice step, selects Europe and moves to the warning. In the warning step,
        /// confirms the stored region through the callback and closes. Without a conflict, reports
        /// null and closes. Trace: click left (eu-west stored, warning shown), then click left
        /// again, and the callback gets "eu-west".
        /// </summary>
        void LeftClick(ComplexButton btn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    if (m_NeedToResolveAccConflict)
                    {
                        if (m_Warning)
                        {
                            if (m_Callback != null)
                            {
                                m_Callback(m_SelectedRegion);
                            }
                            Close(true);
                            //accept
                        }
                        else
                        {
                            m_SelectedRegion = "eu-west";
                            m_ForgotRegion = "asia";
                            ChangeView(true);
                        }

                    }
                    else
                    {
                        if (m_Callback != null)
                        {
                            m_Callback(null);
                        }
                        Close(true);
                    }
                }
            });

        }

        /// <summary>
        /// In the choice step, selects Asia and shows the warning. In the warning step, it acts as
        /// Back and returns to the choice view. It does nothing when there is no conflict.
        /// </summary>
        void RightClick(ComplexButton btn)
        {

            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    if (m_NeedToResolveAccConflict)
                    {
                        if (m_Warning)
                        {
                            ChangeView(false);
                        }
                        else
                        {
                            m_SelectedRegion = "asia";
                            m_ForgotRegion = "eu-west";
                            ChangeView(true);
                        }
                    }
                }
            });
        }


        /// <summary>
        /// Only stores state; the new flag takes effect on the next ChangeView, which OnEnable
        /// triggers.
        /// </summary>
        public void SendData(UnityEngine.Events.UnityAction<string> callback, bool conflict)
        {
            m_Callback = callback;
            m_NeedToResolveAccConflict = conflict;
        }

        protected override void OnBackground()
        {

        }

    }
}
