/*
 * Shows the account-linking window for Google (through GameCenter), Facebook, email and Steam.
 * Each button is labelled with the localized bind or unbind string, chosen from that service's
 * current link state. The Set*Bind methods read that state and relabel the buttons; they run on
 * enable, on the social-bind-change event, and, for Facebook only, once a second while the window
 * is enabled. A button press goes through GUIManager.ButtonClick, which opens the login or logout
 * path for that service. Exiting returns to the Welcome window.
 */
using System.Collections;
using DorsaLor.GameCenter;
using DorsaLor.Network.API;
using DorsaLor.Scripts;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUICanvasAuthorize : GUICanvasWindow
    {
        public Text m_Header;
        public Text m_LblGoogle;
        public Text m_LblFacebook;
        public Text m_LblEmail;
        public Text m_LblSteam;
        public TextButton m_BtnGoogle;
        public TextButton m_BtnFacebook;
        public TextButton m_BtnEmail;
        public TextButton m_BtnSteam;

        /// <summary>
        /// Cached link states, refreshed by the matching Set*Bind method and read by the button
        /// handlers to choose between binding and unbinding.
        /// </summary>
        bool m_FbBind;
        bool m_GCBind;
        bool m_EmailBind;
        bool m_SteamBind;

        /// <summary>
        /// Labels cached by Localize; the Set*Bind methods use them as button text.
        /// </summary>
        string m_Bind;
        string m_UnBind;

        protected override void Awake()
        {
            // The window type is set before base.Awake.
            m_WType = WindowType.Authorization;
            base.Awake();

            m_BtnFacebook.m_OnBtnClickClbck += BindFacebook;
            m_BtnGoogle.m_OnBtnClickClbck += BindGoogle;
            m_BtnEmail.m_OnBtnClickClbck += BindEmail;
            m_BtnSteam.m_OnBtnClickClbck += BindSteam;
            
            GUIEventManager.m_OnSocialBindChangeClbck += SocialBindChange;
        }

        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetLocalization("win_au_hdr");
            m_LblGoogle.text = LocalizationManager.GetLocalization("win_au_g");
            m_LblFacebook.text = LocalizationManager.GetLocalization("win_au_f");
            m_LblEmail.text = LocalizationManager.GetLocalization("win_au_m");
            m_LblSteam.text = LocalizationManager.GetLocalization("win_au_s");

            m_Bind = LocalizationManager.GetLocalization("win_bind");
            m_UnBind = LocalizationManager.GetLocalization("win_unbind");
        }

        void SocialBindChange()
        {
            SetGCBind();
            SetFbBind();
            SetSteamBind();
            SetEmailBind();
        }

        protected override void OnEnable()
        {
            // On enable, the Steam button and label are hidden, while Google and Facebook are
            // shown.
            m_BtnGoogle.gameObject.SetActive(true);
            m_LblGoogle.gameObject.SetActive(true);
            m_BtnSteam.gameObject.SetActive(false);
            m_LblSteam.gameObject.SetActive(false);
            m_BtnFacebook.gameObject.SetActive(true);
            m_LblFacebook.gameObject.SetActive(true);
            SetGCBind();
            SetFbBind();
            SetEmailBind();
            SetSteamBind();
            // The polling coroutine runs until OnDisable stops all coroutines.
            StartCoroutine(UpdateData());
        }

        IEnumerator UpdateData()
        {
            // Each pass waits one second and then refreshes only the Facebook state.
            while (true)
            {
                
                yield return new WaitForSeconds(1);
                SetFbBind();
            }
        }

        void SetGCBind()
        {
            // The Google button reflects GameCenter's bound state.
            m_GCBind = GameCenter.IsBinded();

            m_BtnGoogle.SetText(!m_GCBind ? m_Bind : m_UnBind);
        }

        void SetFbBind()
        {
            m_FbBind = IxvotraFB.IsBinded();

            m_BtnFacebook.SetText(!m_FbBind ? m_Bind : m_UnBind);
        }

        void SetSteamBind()
        {
            m_SteamBind = false;
            m_BtnSteam.SetText(!m_SteamBind ? m_Bind : m_UnBind);
        }

        void SetEmailBind()
        {
            // Email counts as bound whenever the mail key exists in PlayerPrefs.
            m_EmailBind = PlayerPrefs.HasKey(PlayerPrefsHelper.Mail);
            
            m_BtnEmail.SetText(!m_EmailBind ? m_Bind : m_UnBind);
            
        }

        void BindGoogle(ComplexButton complexButton)
        {
            // This callback ignores the allow flag: it opens the GameCenter sign-in when not
            // bound, or logs out and relabels at once when bound.
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (!m_GCBind)
                {
                    APIClient.Instance.ShowGameCenter();   
                }
                else
                {
                    GameCenter.Instance.Logout();
                    SetGCBind();
                }
            }, true);
        }

        void BindFacebook(ComplexButton complexButton)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                // Facebook acts only when allow is true: it shows the login when not bound, or
                // logs out and relabels when bound.
                if (allow)
                {
                    if (!m_FbBind)
                    {
                        APIClient.Instance.ShowFBLogin();   
                    }
                    else
                    {
                        IxvotraFB.GetSharedFB().Logout();
                        SetFbBind();
                    }
                }
                
            }, true);
        }

        void BindEmail(ComplexButton complexButton)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                // When not bound, the email auth window opens; when bound, a yes/no warning is
                // shown whose yes action is PlayerPrefsHelper.ClearMail.
                if (!m_EmailBind)
                {
                    GUIManager.m_Instance.OpenEmailAuth();
                }
                else
                {
                    UnityAction action = PlayerPrefsHelper.ClearMail;
                    GUIManager.m_Instance.OpenYesNo(action, null, LocalizationManager.c_Warn, LocalizationManager.GetLocalization("win_set_unbind_email"));
                    SetEmailBind();
                }
                
            }, true);
        }

        void BindSteam(ComplexButton complexButton)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    if (m_SteamBind)
                    {
                        SetSteamBind();
                    }

                }
            }, true);
        }

        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.CloseOrHideCurrWinAndOpen(WindowType.Welcome, true, true);
        }

        protected override void OnDisable()
        {
            StopAllCoroutines();
        }
    }
}
