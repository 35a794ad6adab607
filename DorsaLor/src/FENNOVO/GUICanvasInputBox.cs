/*
 * Shows a one-line input window whose title, caption and content type are set by Setup, and
 * returns the entered text through a callback. OK passes the text to that callback and closes; the
 * exit button closes without calling it. Either way the callback is dropped, so each showing needs
 * a fresh Setup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public sealed class GUICanvasInputBox : GUICanvasWindow
    {
        [SerializeField]
        public TextButton m_Ok              = null;
        public Text       m_Title           = null;
        public Text       m_Caption         = null;
        public CustomInputField m_InputField        = null;

        private Action<string> m_OnDone;

        protected override void Awake()
        {
            m_WType = WindowType.InputBox;

            base.Awake();

            m_Ok.Init();
            m_Ok.m_OnBtnClickClbck += OnOkPressed;
            m_BtnExit.onClick.AddListener(OnExitPressed);
            m_InputField.onValueChanged.AddListener(OnTextChanged);
        }

        private void OnTextChanged(string data)
        {
            // Passes true while the field is empty, tying the OK button's state to whether any
            // text has been entered.
            m_Ok.SwitchButton(string.IsNullOrEmpty(data), false);
        }

        public override void Localize()
        {
            base.Localize();
            m_Ok.SetText(LocalizationManager.GetLocalization("win_ok"));
        }

        public void Setup(string title, string caption, Action<string> onDone, InputField.ContentType type)
        {
            m_Title.text = title;
            m_Caption.text = caption;
            m_InputField.contentType = type;
            // Clears any text left over from an earlier showing.
            m_InputField.text = null;
            m_OnDone = onDone;
        }

        private void OnOkPressed(ComplexButton arg0)
        {
            if (m_OnDone != null)
            {
                m_OnDone(m_InputField.text);
            }
            ClearAndClose();
        }

        private void OnExitPressed()
        {
            ClearAndClose();
        }

        /// <summary>
        /// Drops the callback before closing, so a later OK without a new Setup calls nothing.
        /// </summary>
        private void ClearAndClose()
        {
            m_OnDone = null;
            CloseAndOpenPrev(true);
        }
    }
}
