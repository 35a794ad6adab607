/*
 * Provides a reusable message window with a header, a message and one accept button, set up
 * through its setter methods. Accept closes the window and then runs Action. The exit button, and
 * a background click when allowed, close it and run CloseAction. Awake drops the locale, scale and
 * game-destroy subscriptions, and disabling the window destroys its GameObject, so each instance
 * is shown once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace FENNOVO
{
    public class GUICanvasGenericWin : GUICanvasWindow
    {
        public IcoTextButton_New m_BtnAccept                    = null;
        public Text m_Message                                   = null;
        public Text m_Header                                    = null;

        private UnityAction m_CloseAction;
        private UnityAction m_Action;

        private bool m_AllowBackground = true;
        private bool m_AllowExit = true;
        
        /// <summary>
        /// Write-only from outside: callers set the callbacks and only this class reads them; both
        /// may stay null.
        /// </summary>
        public UnityAction CloseAction
        {
            private get { return m_CloseAction; }
            set
            {
                m_CloseAction = value;
            }
        }

        public UnityAction Action
        {
            private get { return m_Action; }
            set
            {
                m_Action = value;
            }
        }

        protected override void Awake()
        {
            m_WType = WindowType.Generic;

            base.Awake();
            GUIManager.m_Instance.UnSubscribeFromLocalChange(this);
            GUIManager.m_Instance.UnSubscribeFromScaleChange(this);
            GUIManager.m_Instance.UnSubscribeFromGameDestroy(this);
            m_BtnAccept.m_OnBtnClickClbck += Accept;
        }
        
        public void SetHeader(string text)
        {
            m_Header.text = text;
        }

        public void SetMessage(string text)
        {
            m_Message.text = text;
        }

        public void SetButtonText(string text)
        {
            m_BtnAccept.GiveData(text);
        }

        /// <summary>
        /// Also hides the exit button; with exit off, OnBtnEscape is ignored as well.
        /// </summary>
        public void SetExitButton(bool on)
        {
            m_AllowExit = on;
            m_BtnExit.gameObject.SetActive(m_AllowExit);
        }

        public void SetAllowBackgroundButton(bool on)
        {
            m_AllowBackground = on;
        }

        /// <summary>
        /// Runs Action only after ButtonClick allows it; a null Action just closes the window.
        /// </summary>
        private void Accept(ComplexButton complexButton)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {
                    Close(true);
                    if (m_Action != null)
                    {
                        m_Action();
                    }
                }
            }, true);
        }

        /// <summary>
        /// Ignored when background clicks are disallowed; otherwise it behaves like the exit
        /// button.
        /// </summary>
        protected override void OnBackground()
        {
            if (!m_AllowBackground)
                return;

            Close(true);

            if (m_CloseAction != null)
            {
                m_CloseAction();
            }
        }

        protected override void OnBtnExit()
        {
            Close(true);

            if (m_CloseAction != null)
            {
                m_CloseAction();
            }
        }

        public override void OnBtnEscape()
        {
            if (m_AllowExit)
            {
                base.OnBtnEscape();
            }
        }

        /// <summary>
        /// Does not call the base OnDisable; it destroys the instance, so a closed window cannot be
        /// shown again.
        /// </summary>
        protected override void OnDisable()
        {
            Destroy(gameObject);
        }
    }
}
