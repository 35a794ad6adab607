/*
 * Shows a dialog that binds an email and password to the account. The login button, once
 * GUIManager's ButtonClick allows it, sends both field values to APIClient.MailBind. Sending does
 * not close the dialog; it closes when the social-bind change event fires. The escape button
 * closes it and returns to the previous window.
 */
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Network.API;

namespace FENNOVO
{
    public class GUICanvasEmailAuth : GUICanvasDialogBox
    {
        public CommonButton m_BtnEscape              = null;
        public Text m_Header                           = null;
        public Text m_Mail                             = null;
        public Text m_Password                         = null;
        public CustomInputField m_MailField            = null;
        public CustomInputField m_PasswordField        = null;
        public TextButton m_BtnLogin                   = null;

        protected override void Awake()
        {
            m_WType = WindowType.EmailAuth;

            base.Awake();

            // The bind-change subscription is what closes the dialog after a bind event,
            // independent of the buttons.
            this.m_BtnLogin.m_OnBtnClickClbck += OnBtnLogin;
            this.m_BtnEscape.m_OnBtnClickClbck += OnBtnExit;
            GUIEventManager.m_OnSocialBindChangeClbck += SocialBindChange;
        }

        public override void Localize()
        {
            this.m_Header.text = LocalizationManager.GetLocalization("win_ea_h");
            this.m_Mail.text = LocalizationManager.GetLocalization("win_ea_em");
            this.m_Password.text = LocalizationManager.GetLocalization("win_ea_psw");
            this.m_BtnLogin.SetText(LocalizationManager.GetLocalization("win_bind"));
        }

        protected void OnBtnLogin(ComplexButton button)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {
                    this.Login();
                }
            }, true);
        }

        /// <summary>
        /// Does nothing if either field is null or empty; otherwise passes both values exactly as
        /// typed.
        /// </summary>
        void Login()
        {
            if (string.IsNullOrEmpty(this.m_MailField.text) || string.IsNullOrEmpty(this.m_PasswordField.text))
            {
                return;
            }

            DorsaLor.Network.API.APIClient.Instance.MailBind(this.m_MailField.text, this.m_PasswordField.text);
            
        }
        
        protected void OnBtnExit(ComplexButton button)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {
                    this.CloseAndOpenPrev(true);
                }
            }, true);           
        }

        /// <summary>
        /// Closes the dialog and reopens the previous window whenever the bind-change event fires.
        /// </summary>
        void SocialBindChange()
        {
            CloseAndOpenPrev(true);
        }
    }
}
