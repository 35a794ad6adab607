/*
 * Drives a three-page dialog for moving an account between devices. From the main page the player
 * opens either the old-device page, which shows a linking code with a countdown, or the new-device
 * page, where a code is typed in and sent. Creating and using a code are requested from
 * GameManager, and the results arrive later through GUIEventManager callbacks. A generated code is
 * reused for up to fifteen minutes of real time and is discarded if the region prefix changes
 * between openings. A successful link stores the returned login and password and sends the player
 * to the lobby.
 */
namespace FENNOVO {
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using DorsaLor.Scripts;

    public class GUICanvasLinkDevice : GUICanvasDialogBox {
        public CommonButton m_BtnEscape;
        /// <summary>
        /// Indexed by WindowStatus value: element 0 is the main page, 1 the old-device page and 2
        /// the new-device page.
        /// </summary>
        public GameObject[] m_WindowsList;
        public CommonButton m_ButtonBackWindow;
        //Main instance
        [Header("Main Window")]
        public Text m_MainTopText;
        public Text m_MainOldDeviceText;
        public Text m_MainOldDeviceButton;
        public Text m_MainNewDeviceButton;
        public Text m_MainNewDeviceText;
        //OldDevice instance
        [Header("Old Device Window")]
        public Text m_OldCodeText;
        public Text m_OldHeader;
        public Text m_OldTopMessage;
        public Text m_OldWarning;
        public Text m_OldCodeValid;
        public Text m_OldValidTime;
        //NewDevice instance
        [Header("New Device Window")]
        public CommonButton m_NewLinkButton;
        public Text m_NewHeader;
        public Text m_NewText;
        public Text m_NewWarning;
        public Text m_NewButtonText;

        public CustomInputField m_NewCodeInput;

        /// <summary>
        /// Realtime-since-startup moment at which the current code arrived. A value of 0 means no
        /// code yet and forces a new request.
        /// </summary>
        float m_LastGeneratedCodeTime;
        string m_LastGeneratedCode;

        /// <summary>
        /// Code validity in seconds: 15 * 60 = 900.
        /// </summary>
        const float m_CodeLifeTime = 15 * 60;

        /// <summary>
        /// Single enumerator from ShowTime. It is started on the old-device page and stopped on
        /// every other page.
        /// </summary>
        public IEnumerator routine;

        /// <summary>
        /// Region prefix in effect when the cached code was made; OnEnable compares it with the
        /// current prefix.
        /// </summary>
        string m_Region;

        private WindowStatus m_CurrentWindowStatus;

        enum WindowStatus {
            Main,
            OldDevice,
            NewDevice,
        }

        /// <summary>
        /// Setting a status shows only the matching page, hides the back button on the main page,
        /// and starts or stops the countdown.
        /// </summary>
        private WindowStatus CurrentWindowStatus {
            get { return m_CurrentWindowStatus; }
            set {
                m_CurrentWindowStatus = value;
                for (int i = 0; i < m_WindowsList.Length; i++) {
                    m_WindowsList[i].SetActive(i == (int)m_CurrentWindowStatus);
                }
                m_ButtonBackWindow.gameObject.SetActive(m_CurrentWindowStatus != WindowStatus.Main);
                switch (m_CurrentWindowStatus) {
                    case WindowStatus.OldDevice:
                    OnOldDevice();
                    StartCoroutine(routine);
                    break;
                    default:
                    StopCoroutine(routine);
                    break;
                }
            }
        }
        /// <summary>
        /// Integer entry point; for example, 2 selects NewDevice.
        /// </summary>
        public void SetCurrentWindowStatus(int i) {
            CurrentWindowStatus = (WindowStatus)i;
        }
        protected override void Awake() {
            m_WType = WindowType.LinkDevice;
            // Created before the first status assignment, because the setter passes it to
            // StopCoroutine.
            routine = ShowTime();
            base.Awake();

            CurrentWindowStatus = WindowStatus.Main;
            // The back button always returns to the main page.
            m_ButtonBackWindow.m_OnBtnClickClbck += delegate (ComplexButton a) { CurrentWindowStatus = WindowStatus.Main; };
            GUIEventManager.m_OnLinkingCodeUsedCallBack += OnLinkingCodeUsed;
            GUIEventManager.m_OnLinkingCodeCreatedCallBack += OnLinkingCodeCreated;
            GUIEventManager.m_OnLinkingCodeUsedWithErrorCallBack += OnLinkingCodeUsedWithError;
            m_BtnEscape.onClick.AddListener(OnBtnExit);
            m_NewLinkButton.m_OnBtnClickClbck += OnLinkClick;
            m_Region = PlayerPrefsHelper.GetRegionPrefix();
        }
        protected override void OnEnable() {
            // A region change invalidates the cached code, so the next visit to the old-device
            // page requests a fresh one.
            if (!m_Region.Equals(PlayerPrefsHelper.GetRegionPrefix())) {
                m_LastGeneratedCodeTime = 0;
                m_Region = PlayerPrefsHelper.GetRegionPrefix();
            }
            CurrentWindowStatus = WindowStatus.Main;
        }
        public override void Localize() {
            m_MainNewDeviceText.text = LocalizationManager.GetLocalization("win_ld_cd_nd");
            m_MainOldDeviceButton.text = LocalizationManager.GetLocalization("win_ld_cd_bo");
            m_MainTopText.text = LocalizationManager.GetLocalization("win_ld_cd_hd");
            m_MainNewDeviceButton.text = LocalizationManager.GetLocalization("win_ld_cd_bn");
            m_MainOldDeviceText.text = LocalizationManager.GetLocalization("win_ld_cd_od");

            m_OldHeader.text = LocalizationManager.GetLocalization("win_ld_lod_ltd");
            m_OldTopMessage.text = LocalizationManager.GetLocalization("win_ld_lod_hd");
            m_OldWarning.text = LocalizationManager.GetLocalization("win_ld_lod_wr");
            m_OldCodeValid.text = LocalizationManager.GetLocalization("win_ld_lod_cv");

            m_NewHeader.text = LocalizationManager.GetLocalization("win_ld_lnd_ltod");
            m_NewText.text = LocalizationManager.GetLocalization("win_ld_lnd_hd");
            m_NewWarning.text = LocalizationManager.GetLocalization("win_ld_lnd_wr");
            m_NewButtonText.text = LocalizationManager.GetLocalization("win_ld_lnd_l");
        }
        private void OnOldDevice() {
            // Example: a code arrives at 100 s. At 950 s the elapsed time is 850, so the code is
            // reused. At 1001 s it is 901, so a new code is requested, and the text updates when
            // OnLinkingCodeCreated fires.
            if (Time.realtimeSinceStartup - m_LastGeneratedCodeTime > m_CodeLifeTime || m_LastGeneratedCodeTime == 0) {
                GameManager.GetGameManager().CreateLinkingCode();
            } else {
                m_OldCodeText.text = m_LastGeneratedCode;
            }
        }
        private void OnLinkingCodeUsed(string id, string pass) {
            // Credentials are saved and the lobby opened only after the player acknowledges the
            // message.
            GUIManager.m_Instance.ShowOKErrorMessage(string.Empty, () => {
                PlayerPrefsHelper.SetPassword(pass);
                PlayerPrefsHelper.SetLogin(id);
                GUIManager.m_Instance.GoToLobby();
            }, LocalizationManager.GetLocalization("win_ld_lnd_lc"), false);
        }
        private void OnLinkingCodeCreated(string code) {
            // Timestamps the code so that OnOldDevice and ShowTime can measure its age.
            m_LastGeneratedCodeTime = Time.realtimeSinceStartup;
            m_LastGeneratedCode = code;
            m_OldCodeText.text = code;
        }
        private void OnLinkingCodeUsedWithError(string error) {
            GUIManager.m_Instance.ShowOKErrorMessage(string.Empty, null, LocalizationManager.GetLocalization("win_ld_lnd_wc"), false);
        }
        private void OnLinkClick(ComplexButton button) {
            GUIManager.m_Instance.ButtonClick(
                delegate (bool allow) {
                    // An empty input sends nothing.
                    if (allow && m_NewCodeInput.text.Length > 0) {
                        GameManager.GetGameManager().UseLinkingCode(m_NewCodeInput.text);
                    }
                }, true);
        }
        private IEnumerator ShowTime() {
            while (true) {
                float time = Time.realtimeSinceStartup - m_LastGeneratedCodeTime;
                // After the code expires, the label keeps its last value. Example: 100 s elapsed
                // leaves 800 s, shown as 13m 20s.
                if (time < m_CodeLifeTime && time != 0) {
                    string text;
                    TimeSpan t = TimeSpan.FromSeconds(m_CodeLifeTime - time);
                    text = string.Format("{0:D2}m {1:D2}s", t.Minutes, t.Seconds);
                    m_OldValidTime.text = text;
                }
                // Ticks once per second while running.
                yield return new WaitForSeconds(1);
            }
        }
        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick(
                delegate (bool allow)
                {
                    if (allow)
                    {
                        CloseAndOpenPrev(true);                        
                    }
                }, true);
        }
    }
}
