/*
 * A settings dialog that lists screen resolutions in a scroll and lets the player pick one and
 * toggle full screen and 60 fps, applying the choice only after confirmation on close. Awake
 * builds the row list once. OnEnable copies the live screen state into m_Resolution,
 * m_IsFullScreen and m_Is60Fps. Row clicks and the toggles then edit these pending values. On exit
 * or a background click, the pending values are compared with the screen, and a yes/no dialog
 * either saves them to PlayerPrefsHelper and calls CheckAndSetResolution, or discards them. The
 * static CheckAndSetResolution applies the saved prefs and raises the resolution-change event two
 * frames later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DorsaLor;
using DorsaLor.Info;
using DorsaLor.Scripts;

namespace FENNOVO
{
    public class GUICanvasResolutionSelect : GUICanvasDialogBox
    {
	    public CommonButton m_BtnEscape;
        public SmartScroll m_Scroll;

        [Space (10)]
        public Text m_Header;
        public Text m_FullScreenText;
        public Text m_FpsScreenText;

        public CommonButton m_FullScreenBtn;
        public CommonButton m_FpsScreenBtn;

        private float m_ScrollOffset;

        /// <summary>
        /// Rows of the scroll, indexed by scroll element index; built once in Awake, with one entry
        /// per set of dimensions that EqualDimensions treats as equal.
        /// </summary>
        private List<Resolution> m_Resolutions;
        /// <summary>
        /// Pending choices edited by the dialog; they are pushed to the screen only in the yes
        /// branch of CheckIfNeedToChangeSettings.
        /// </summary>
        private Resolution m_Resolution;
        private bool m_Is60Fps;
        private bool m_IsFullScreen = true;

        /// <summary>
        /// Re-initialises the scroll after a UI scale change, but rebuilds its rows only while the
        /// window is active.
        /// </summary>
        public override void ScaleChange()
        {
            base.ScaleChange();
            m_Scroll.TryInit(this, m_ScrollOffset);

            if (gameObject.activeSelf) SetupScroll();
        }

	    protected override void Awake()
		{
			m_WType = WindowType.ResolutionSelect;
			base.Awake();

            // Scroll callbacks: init runs setup, element change fills a row by index, and
            // subscription hooks each row's selection event.
            m_Scroll.m_OnInitClbck += ScrollStart;
            m_Scroll.m_OnElementChangeClbck += OnElementChangeClbck;
            m_Scroll.m_OnSetupSubscriptionClbck += OnSetupSubscriptionClbck;

            // Redraws the visible rows after a resolution change; a second handler added at the
            // end of Awake also runs ScaleChange for the same event.
            GUIEventManager.m_OnResolutionChange += element => UpdateScroll();
            m_BtnEscape.onClick.AddListener (OnBtnExit);

            var resolutions = Screen.resolutions.ToList();
            m_Resolutions = new List<Resolution>();
            var curResolution = GetCurrentResolution();

            var overwrite = false;
            var add = true;

            for(int N = 0; N < resolutions.Count; N++)
            {
                // The first entry is seeded here, and the inner loop then matches it against
                // itself, so it is not added twice.
                if (N == 0)
                    m_Resolutions.Add (resolutions[0]);

                overwrite = true;

                for (int i = 0; i < m_Resolutions.Count; i++)
                    if (m_Resolutions[i].EqualDimensions(resolutions[N]))
                    {
                        overwrite = false;
                        break;
                    }
                if (overwrite)
                    m_Resolutions.Add (resolutions[N]);

                // Also tracks whether any listed resolution matches the current one; in windowed
                // mode the current one is the window size, which may not be listed.
                if (resolutions[N].EqualDimensions(curResolution))
                    add = false;
            }

            // Adds the current size as its own row when no listed entry matches it, so the current
            // state has a row that can show as selected.
            if (add) m_Resolutions.Add (curResolution);

            // Sorted by width, then height, both descending, e.g. 1920x1080 before 1600x900 before
            // 1600x720.
            m_Resolutions = m_Resolutions.OrderByDescending (x => x.width).ThenByDescending (x => x.height).ToList();

            m_FpsScreenBtn.m_OnBtnClickClbck += OnFpsClick;
            m_FullScreenBtn.m_OnBtnClickClbck += OnFullScreenClick;

            GUIEventManager.m_OnResolutionChange += element => ScaleChange();
        }

        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetLocalization("win_rs_h");
            m_FullScreenText.text = LocalizationManager.GetLocalization("win_rs_f");
            m_FpsScreenText.text = LocalizationManager.GetLocalization("win_rs_fps");
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Each opening resets the pending values to the live screen, dropping choices left
            // from an earlier opening.
            m_Resolution = GetCurrentResolution();
            m_IsFullScreen = IsCurrentFullScreen();
            m_Is60Fps = IsCurrent60Fps();

            SetupWindowElements(true);
            SetupScroll();
        }

        /// <summary>
        /// In full screen this uses Screen.currentResolution; windowed, it builds a Resolution from
        /// the window's width and height only.
        /// </summary>
        public static Resolution GetCurrentResolution()
        {
            if (Screen.fullScreen)
                return Screen.currentResolution;

            var resolution = new Resolution {width = Screen.width, height = Screen.height};
            return resolution;
        }

        private void ScrollStart()
		{
			m_Scroll.TryInit(this, m_ScrollOffset);
            SetupScroll();
        }

        private void SetupScroll()
        {
            m_Scroll.Setup(m_Resolutions.Count, PrefabUnsorted.ResolutionSelect);
        }

        private bool IsCurrent60Fps()
        {
            // Any target frame rate other than exactly 60 counts as off.
            return (Application.targetFrameRate == 60);
        }

        private bool IsCurrentFullScreen()
        {
            return Screen.fullScreen;
        }

        /// <summary>
        /// Flips only the pending flag and its icon, and only when ButtonClick reports allow;
        /// nothing is applied until the dialog closes.
        /// </summary>
        private void OnFpsClick(ComplexButton button)
        {
            GUIManager.m_Instance.ButtonClick(allow =>
            {
                if (allow)
                {
                    m_Is60Fps = !m_Is60Fps;
                    SetupWindowElements(false);
                }
            }, false);
        }

        private void OnFullScreenClick(ComplexButton button)
        {
            GUIManager.m_Instance.ButtonClick(allow =>
            {
                if (allow)
                {
                    m_IsFullScreen = !m_IsFullScreen;
                    SetupWindowElements(false);
                }
            }, false);
        }

        /// <summary>
        /// Icons mirror the pending flags; updateRes re-reads the live resolution, which discards a
        /// pending row choice, so the toggle handlers pass false.
        /// </summary>
        private void SetupWindowElements(bool updateRes = false)
        {
            m_FullScreenBtn.m_Icon.gameObject.SetActive(m_IsFullScreen);
            m_FpsScreenBtn.m_Icon.gameObject.SetActive(m_Is60Fps);

            if (updateRes)
                m_Resolution = GetCurrentResolution();
        }

        /// <summary>
        /// Fills the row at index with its resolution and marks it selected when it matches the
        /// pending choice; an index past the list end leaves the row unchanged.
        /// </summary>
        private void OnElementChangeClbck(GameObject gameObject, int index)
        {
            var element = gameObject.GetComponent<ResolutionSelectButton>();
            if (element != null && m_Resolutions.Count > index)
            {
                element.Resolution = m_Resolutions[index];
                element.SetSelect(m_Resolution.EqualDimensions(element.Resolution));
            }
        }

        /// <summary>
        /// Called for each row object the scroll sets up; rows without a ResolutionSelectButton are
        /// skipped.
        /// </summary>
        private void OnSetupSubscriptionClbck(GameObject gameObject) {
            var element = gameObject.GetComponent<ResolutionSelectButton>();
            if (element == null)
            {
                return;
            }
            element.m_OnResolutionSelect += OnResolutionSelect;
        }

        /// <summary>
        /// Picking the size that is already pending does nothing; otherwise the pending size
        /// changes and the visible rows are redrawn, so the selection mark moves to the new row.
        /// </summary>
        private void OnResolutionSelect(ResolutionSelectButton languageSelectButton)
        {
            if (m_Resolution.EqualDimensions(languageSelectButton.Resolution))
                return;

            m_Resolution = languageSelectButton.Resolution;

            UpdateScroll();
        }

        private void UpdateScroll()
        {
            //update current selected scroll element
            m_Scroll.CurrentBounds (out int start, out int end);
            // Refreshes only rows within the scroll's current bounds, end included.
            for(int elementIdx = start; elementIdx <= end; elementIdx++)
                m_Scroll.ForceElementToUpdate (elementIdx);
        }

        private void CheckIfNeedToChangeSettings()
        {
            // Closes at once when every pending value already matches the live state, so no
            // confirmation is shown.
            if (GetCurrentResolution().EqualDimensions(m_Resolution) && 
                IsCurrent60Fps() == m_Is60Fps && 
                IsCurrentFullScreen() == m_IsFullScreen)
            {
                CloseAndOpenPrev (true);
                return;
            }

            UnityAction yes = () =>
            {
                // Prefs are written first because CheckAndSetResolution reads its targets from
                // PlayerPrefsHelper, not from these fields.
                PlayerPrefsHelper.Resolution = m_Resolution;
                PlayerPrefsHelper.Is60Fps = m_Is60Fps;
                PlayerPrefsHelper.IsFullScreen = m_IsFullScreen;
                                                            
                CheckAndSetResolution();
                CloseAndOpenPrev (true);
            };

            UnityAction no = () =>
            {
                // Declining restores the pending resolution from the live screen before closing.
                SetupWindowElements(true);
                CloseAndOpenPrev (true);
            };

            GUIManager.m_Instance.OpenYesNo(yes, no, LocalizationManager.c_Warn, 
                LocalizationManager.GetLocalization("win_rs_war"));
        }

        protected override void OnBtnExit()
        {
            // The exit button goes through ButtonClick gating, while a background click checks the
            // settings directly.
            GUIManager.m_Instance.ButtonClick(allow =>
                {
                    if (allow)
                        CheckIfNeedToChangeSettings();
                }, true
            );
        }

        protected override void OnBackground()
        {
            CheckIfNeedToChangeSettings();
        }

        public static void CheckAndSetResolution()
        {
            // SetResolution runs only when the live size or full-screen mode differs from the
            // saved prefs.
            if (!(GetCurrentResolution().EqualDimensions(PlayerPrefsHelper.Resolution)) 
                || (PlayerPrefsHelper.IsFullScreen != Screen.fullScreen))
            {
                Screen.SetResolution(PlayerPrefsHelper.Resolution.width, PlayerPrefsHelper.Resolution.height,
                    PlayerPrefsHelper.IsFullScreen);

                GUIManager.m_Instance.StartCoroutine(WaitWhenResolutionChange());
            }

            // The frame rate is set on every call: 60 when Is60Fps is saved, else 30.
            Application.targetFrameRate = PlayerPrefsHelper.Is60Fps ? 60 : 30;
        }

        public static void CheckAndSetResolution(bool focus)
        {
            // Does nothing when focus is false.
            if (!focus)
                return;

            CheckAndSetResolution();
        }

        /// <summary>
        /// Waits two frames because Screen.SetResolution does not take effect immediately; the
        /// event then carries the saved resolution, not a fresh read of the screen.
        /// </summary>
        private static IEnumerator WaitWhenResolutionChange()
        {
            yield return null;
            yield return null;

            GUIEventManager.OnResolutionChange(PlayerPrefsHelper.Resolution);
        }
    }
}
