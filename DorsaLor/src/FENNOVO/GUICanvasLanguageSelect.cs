/*
 * Lists every language known to LocalizationManager in a recycled scroll and asks for confirmation
 * before switching to one. Awake copies the language keys into an array whose indices match the
 * scroll element indices. The scroll then calls back to fill each element with its language and to
 * hook that element's select event. Picking the current language does nothing. Picking another
 * opens a confirm dialog whose action saves the choice, updates the game language and returns to
 * the lobby.
 */
namespace FENNOVO
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using DorsaLor.Scripts;

    public class GUICanvasLanguageSelect : GUICanvasDialogBox
    {
        public CommonButton m_BtnEscape;
        public SmartScroll m_Scroll;
        public Text m_Header;
        private float m_ScrollOffset;
        /// <summary>
        /// Filled once in Awake. The scroll's element count and the element-to-language mapping
        /// both come from it, so scroll element i shows m_Languages[i].
        /// </summary>
        private SystemLanguage[] m_Languages = null;

        public override void ScaleChange()
        {
            base.ScaleChange();

            // Re-initialises the scroll for the new scale. Elements are rebuilt here only while
            // the window is shown; OnEnable rebuilds them when it is shown later.
            m_Scroll.TryInit(this, m_ScrollOffset, 0);

            if (gameObject.activeSelf)
                SetupScroll();                        
        }
        protected override void Awake()
        {
            m_WType = WindowType.LanguageSelect;
            base.Awake();

            m_Scroll.m_OnInitClbck += ScrollStart;
            m_Scroll.m_OnElementChangeClbck += OnElementChangeClbck;
            m_Scroll.m_OnSetupSubscriptionClbck += OnSetupSubscriptionClbck;

            m_BtnEscape.onClick.AddListener(OnBtnExit);

            // Keys are copied in the dictionary's enumeration order, and that order becomes the
            // on-screen order.
            m_Languages = new SystemLanguage[LocalizationManager.m_LanguageShort.Count];
            
            var i = 0;
            foreach (KeyValuePair<SystemLanguage, string> entry in LocalizationManager.m_LanguageShort)
            {
                m_Languages[i] = entry.Key;
                i++;
            }
        }
        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetLocalization("win_ls_h");
        }
        protected override void OnEnable()
        {
            SetupScroll();            
        }
        private void ScrollStart()
        {
            m_Scroll.TryInit(this, m_ScrollOffset, 0);
            SetupScroll();
        }
        private void SetupScroll()
        {
            m_Scroll.Setup(m_Languages.Length, PrefabUnsorted.LanguageSelect, false);
        }
        private void OnElementChangeClbck(GameObject gameObject, int index)
        {
            LanguageSelectButton ehb = gameObject.GetComponent<LanguageSelectButton>();
            // Skips elements whose index has no language, for example index 5 when only 5
            // languages exist.
            if (ehb != null && m_Languages.Length > index)
            {
                ehb.Language = m_Languages[index];
            }
        }
        private void OnSetupSubscriptionClbck(GameObject gameObject)
        {
            LanguageSelectButton ehb = gameObject.GetComponent<LanguageSelectButton>();

            if (ehb == null)
                return;

            ehb.m_OnLanguageSelect += OnLanguageSelect;
        }
        private void OnLanguageSelect(LanguageSelectButton languageSelectButton)
        {            
            // Re-selecting the saved language shows no dialog and changes nothing.
            if (languageSelectButton.Language == PlayerPrefsHelper.GetLanguage())
                return;

            // Runs only if the player confirms. The preference is stored first, then the game
            // language is updated and the lobby opened.
            UnityAction action = new UnityAction(delegate {
                PlayerPrefsHelper.SetLanguage(languageSelectButton.Language);

                GameHelper.m_Instance.UpdateLanguage();
                GUIManager.m_Instance.GoToLobbyWithoutChat();
            });

            GUIManager.m_Instance.OpenChangeLanguage(action, languageSelectButton.m_LanguageName.text);
        }
        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick(
                delegate (bool allow)
                {
                    // allow comes from ButtonClick; when it is false the window stays open.
                    if (allow)
                    {
                        CloseAndOpenPrev(true);
                    }
                }, true);
        }


    }
}
