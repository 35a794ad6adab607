/*
 * Runs a rating prompt in three panels: star selection, a five-star panel leading to the store,
 * and a lower-rating panel leading to a forum. The stored win-rate status drives NeedToShow: -1
 * stops the prompt, 0 means it has not been shown yet, and any other value is a total game count
 * saved when the prompt was dismissed. Picking stars updates the star sprites, the rate button and
 * a 3D Monk character's animation; the character is created on enable and removed on disable.
 * Rating through the store or forum sends status -1, while closing sends the current total of
 * arena games.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUICanvasRate : GUICanvasDialogBox, IEventable
    {
        public CommonButton m_BtnEscape;
        /// <summary>
        /// Indexed by the WindowStatus value, so its order must be Main, FiveStars, NotFiveStars.
        /// </summary>
        public GameObject[] m_WindowsList;

        [Header("Main Window")]
        public Text m_MainHeaderText;
        public Text m_MainText;
        public Image[] m_Stars;
        public Sprite m_Star;
        public Sprite m_StarShape;
        public TextButton m_BtnRate;

        [Header("Five Window")]
        public Text m_FiveHeaderText;
        public Text m_FiveText;
        public TextButton m_FiveButton;

        [Header("Not Five Window")]
        public Text m_NotFiveHeaderText;
        public Text m_NotFiveText;
        public TextButton m_NotFiveButton;

        GameObject m_Char;
        GUICharacterAnimation m_CharAnim;
        int m_StarsCount;

        private WindowStatus m_CurrentWindowStatus;
        private enum WindowStatus
        {
            Main,
            FiveStars,
            NotFiveStars
        }

        /// <summary>
        /// Setting this property also switches the visible panel through UpdateUI; writing the
        /// field directly does not.
        /// </summary>
        private WindowStatus CurrentWindowStatus
        {
            get
            {
                return m_CurrentWindowStatus;
            }
            set
            {
                m_CurrentWindowStatus = value;
                UpdateUI();
            }
        }

        /// <summary>
        /// Every case needs at least GetWinsToShowRateWindow arena wins. With status 0 it shows
        /// right away; otherwise it waits until total games reach the saved count plus
        /// GetGamesToShowRateWindow, e.g. status 30 with a setting of 20 shows it from game 50 on.
        /// Each true result also sends an appear event.
        /// </summary>
        public static bool NeedToShow()
        {
            if(GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.GetWinRateStatus() == -1)
            {
                return false;
            }
            if(GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.GetArenaWins(null) >= CommonParameters.GetWinsToShowRateWindow())
            {
                if(GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.GetWinRateStatus() == 0)
                {
                    AnalyticsEvents.SendCustomEvent("RateWindowAppear");
                    return true;
                }
                else
                {
                    if(GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.GetTotalArenaGames(null) >=
                        (CommonParameters.GetGamesToShowRateWindow() + GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.GetWinRateStatus()))
                    {
                        AnalyticsEvents.SendCustomEvent("RateWindowReAppear");
                        return true;
                    }
                    return false;
                }          
            }
            return false;
        }

        protected override void Awake()
        {
            m_WType = WindowType.Rate;

            base.Awake();

            m_BtnEscape.onClick.AddListener(OnBtnExit);
            m_BtnRate.m_OnBtnClickClbck += OnRateClick;
            m_BtnRate.Init();
            m_FiveButton.m_OnBtnClickClbck += OnRateFiveClick;
            m_NotFiveButton.m_OnBtnClickClbck += OnRateNoteFiveClick;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // SwitchChar must run before SetStarsCount, which uses the m_CharAnim taken from the
            // created character.
            CurrentWindowStatus = WindowStatus.Main;
            SwitchChar(true);
            SetStarsCount(0);
        }

        protected override void OnDisable()
        {
            SwitchChar(false);
        }

        public override void Localize()
        {
            m_MainHeaderText.text = LocalizationManager.GetLocalization("win_r_m_h");
            m_MainText.text = LocalizationManager.GetLocalization("win_r_m_m");
            m_BtnRate.SetText(LocalizationManager.GetLocalization("win_r_m_b"));

            m_FiveHeaderText.text = LocalizationManager.GetLocalization("win_r_f_h");
            m_FiveText.text = LocalizationManager.GetLocalization("win_r_f_m");
            m_FiveButton.SetText(LocalizationManager.GetLocalization("win_r_f_b"));

            m_NotFiveHeaderText.text = LocalizationManager.GetLocalization("win_r_nf_h");
            m_NotFiveText.text = LocalizationManager.GetLocalization("win_r_nf_m");
            m_NotFiveButton.SetText(LocalizationManager.GetLocalization("win_r_nf_b"));
        }

        /// <summary>
        /// Exactly one panel stays active, the one whose index equals the current status; any
        /// entries beyond the enum stay off.
        /// </summary>
        public void UpdateUI()
        {
            for(var i= 0; i < m_WindowsList.Length; i++)
            {
                m_WindowsList[i].SetActive(i == (int)m_CurrentWindowStatus);
            }
        }

        /// <summary>
        /// Stops both animation kinds first, so 0 or any count outside 1 to 5 leaves the character
        /// idle; 1 to 3 stars play the defeat animation, 4 and 5 the win animation with false and
        /// true. SwitchButton receives true only while no star is picked.
        /// </summary>
        public void SetStarsCount(int count)
        {
            m_StarsCount = count;
            SetStarsImages(count);
            m_BtnRate.SwitchButton(count == 0);

            m_CharAnim.StopDefeatAnimation();
            m_CharAnim.StopWinAnimations();
            switch (count)
            {
                case 1:
                case 2:
                case 3:
                    m_CharAnim.PlayDefeatAnimation();
                    break;
                case 4:
                    m_CharAnim.PlayWinAnimation(false);
                    break;
                case 5:
                    m_CharAnim.PlayWinAnimation(true);
                    break;
            }
        }

        /// <summary>
        /// Fills the first count stars and outlines the rest; for example, count 3 on five images
        /// gives three m_Star and two m_StarShape, and a count above the array length fills them
        /// all.
        /// </summary>
        void SetStarsImages(int count)
        {
            for (var i = 0; i < m_Stars.Length; i++)
            {
                if(i < count)
                {
                    m_Stars[i].sprite = m_Star;
                }
                else
                {
                    m_Stars[i].sprite = m_StarShape;
                }
            }
        }

        void OnRateClick(ComplexButton button)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    // Only exactly five stars leads to the store panel; every other count,
                    // including 0, goes to the forum panel.
                    CurrentWindowStatus = (m_StarsCount == 5) ? WindowStatus.FiveStars : WindowStatus.NotFiveStars;

                    AnalyticsEvents.SendCustomEvent("RateWindowRate", m_StarsCount);
                }
            });
        }

        void OnRateFiveClick(ComplexButton button)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    // The -1 status is sent only when a request manager exists and is set locally
                    // only in the request callback; the store opening and the close happen at once
                    // either way.
                    if (GameManager.GetGameManager().m_RequestManager != null)
                    {
                        GameManager.GetGameManager().m_RequestManager.RequestWinRateStatus(-1, (a) =>
                        {
                            GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.SetWinRateStatus(-1);
                        });
                    }
                    AnalyticsEvents.SendCustomEvent("RateWindowGoToStore");
                    GameHelper.m_Instance.GoToRate();
                    CloseAndOpenPrev();
                    
                }
            });
        }

        void OnRateNoteFiveClick(ComplexButton button)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    // Everything here is deferred: the status request, the forum opening and the
                    // close run only if GUIManager.OpenForumLink invokes this action.
                    UnityEngine.Events.UnityAction action = () =>
                    {
                        if (GameManager.GetGameManager().m_RequestManager != null)
                        {
                            GameManager.GetGameManager().m_RequestManager.RequestWinRateStatus(-1, (a) =>
                            {
                                GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.SetWinRateStatus(-1);
                            });
                        }
                        AnalyticsEvents.SendCustomEvent("RateWindowGoToForum");
                        Application.OpenURL("http://forum.example/");
                        CloseAndOpenPrev();
                    };
                    GUIManager.m_Instance.OpenForumLink(action);
                }
            });
        }

        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    //close
                    if (GameManager.GetGameManager().m_RequestManager != null)
                    {
                        // Dismissing stores the current total of arena games as the status, so
                        // NeedToShow waits for GetGamesToShowRateWindow more games; the local copy
                        // is updated only in the request callback.
                        GameManager.GetGameManager().m_RequestManager.RequestWinRateStatus(GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.GetTotalArenaGames(null), (a) =>
                        {
                            GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.SetWinRateStatus(GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.GetTotalArenaGames(null));
                        });
                    }
                    // The close event names the panel that was showing when the prompt was closed.
                    switch (m_CurrentWindowStatus)
                    {
                        case WindowStatus.Main:
                            AnalyticsEvents.SendCustomEvent("RateWindowClose");
                            break;
                        case WindowStatus.FiveStars:
                            AnalyticsEvents.SendCustomEvent("RateWindowCloseStore");
                            break;
                        case WindowStatus.NotFiveStars:
                            AnalyticsEvents.SendCustomEvent("RateWindowCloseForum");
                            break;
                    }
                    CloseAndOpenPrev();
                }
            });
        }

        void SwitchChar(bool on)
        {
            if(on)
            {
                // The character is created once per enable and reused while m_Char is set;
                // disabling removes it from the screen and clears the field.
                if(m_Char == null)
                {
                    m_Char = GUI3DWorld.CreateCharacter(HeroType.Monk, new Vector2(0.25f, 0.1f), string.Empty);
                    GUI3DWorld_New.m_Instance.ChangeGUIModel(m_Char);
                    m_Char.transform.localEulerAngles = new Vector3(0f, 140f, 0f);
                    m_CharAnim = m_Char.GetComponentInChildren<GUICharacterAnimation>();
                }
            }
            else
            {
                GUI3DWorld.RemoveObjectFromScreen(m_Char);
                m_Char = null;
            }
        }

        #region IEventable implementation
        public void GetEventData()
        {
        }

        public void AddEventBlocker()
        {
        }

        public void MarkEventAsShown()
        {
        }
        #endregion
    }
}
