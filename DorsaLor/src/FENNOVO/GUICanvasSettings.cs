/*
 * Drives the settings window: the sound and music toggles, the chat-log switch, player ids, a
 * countdown to the daily server refresh, and region change or transfer. Awake wires the buttons
 * and builds the region list, Localize fills the text fields the other methods read, and each
 * OnEnable refreshes the view depending on whether the player is on their own planet. A region
 * click takes one of two paths. It either goes straight to the change-region dialog, or it opens a
 * transfer-or-change picker, which only records a pending RegionAction. OnOpen then runs that
 * action once, and OnDisable clears it together with the chosen region.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DorsaLor.Scripts;

namespace FENNOVO
{
    public class GUICanvasSettings : GUICanvasFullScreen
    {
        public CommonButton m_BtnEscape;
        public SpriteSwap m_BtnSound;
        public Text m_TextSound;
        public SpriteSwap m_BtnMusic;
        public Text m_TextMusic;
        public Text m_Header;
        public GameObject m_GrRegions;
        public Text m_RegionText;
        public RegionButton[] m_BtnRegions;
        public EscapeButton m_BtnLeave;
        public Text m_PlayerId;
        public Text m_SecondPlayerId;
        public Text m_TimeToNextDay;
        public IcoTextButton m_BtnResolution;
        [Header("Chat Logs Button")]
        public CommonButton m_ChatLogsButton;
        public Image m_ChatLogsDisableImage;

        /// <summary>
        /// Pending choice from the transfer-or-change picker, consumed by OnOpen.
        /// </summary>
        private enum RegionAction { None, Transfer, Switch }
        /// <summary>
        /// These localized strings are static, so all instances share them, and Localize overwrites
        /// them.
        /// </summary>
        private static string m_winSetExit;
        private static string m_winSetLeave;
        private static string m_PlayerIdHdr;
        private static string c_SecondId;
        private static string c_TimeToNextDay;
        private static string c_HdrTransOpt;
        private static string c_MessTransOpt;
        private static string c_Transfer;
        private static string c_Change;
        private static string c_HdrTransForCrystals;
        private static string c_MsgTransForCrystals;
        private static string c_ChatLogs;
        /// <summary>
        /// Set by the picker callbacks in NewTransferLogic, read once and reset in OnOpen, and
        /// reset again in OnDisable.
        /// </summary>
        private RegionAction m_RAType = RegionAction.None;
        /// <summary>
        /// Holds the transfer price shown for confirmation, so TransferAnswer can report the amount
        /// actually charged (0 for a free transfer).
        /// </summary>
        private Price m_TmpPrice = new Price(PriceType.Crystals, 0);
        /// <summary>
        /// Target region code, shared by the change path (ChangeRegion) and the transfer path
        /// (Transfer, InitTransfer, TransferAnswer).
        /// </summary>
        private string m_RegionToChange;
        private string m_Sound;
        private string m_Music;
        private string m_On;
        private string m_Off;

        public bool m_TestTransfer;
        public bool m_TestAllowTransfer;
        public int m_TestTransferPrice;
        public bool m_TestInParty;

        UnityAction m_OnExitAction;

        /// <summary>
        /// Last displayed countdown value in short form; -1 forces the first comparison in
        /// UpdateObject to redraw.
        /// </summary>
        private int m_PrevTime = -1;
        private int m_CashedTime;
        /// <summary>
        /// Seconds left until the next server refresh, as a double so per-frame deltas can be
        /// subtracted without truncation.
        /// </summary>
        private double m_PrevTimeCurr = -1;
        
        protected override void Awake()
        {
            base.Awake();
            m_BtnEscape.onClick.AddListener(OnBtnExit);
            m_BtnLeave.Init();
            m_BtnResolution.Init();
            m_WType = WindowType.Settings;
            m_BtnResolution.m_OnBtnClickClbck += OnResolutionButton;
            m_BtnLeave.m_OnBtnClickClbck += OnEscapeButton;
            // The exit confirmation opened from OnEscapeButton ends up calling Application.Quit
            // through this action.
            m_OnExitAction += Application.Quit;

            GUIEventManager.m_OnArenaRequestClbck += ArenaRequested;
            GUIEventManager.m_OnArenaCancelClbck += ArenaCanceled;
            GUIEventManager.AddArenaConfirmListener(ArenaConfirmed);
            GUIEventManager.m_OnArenaAcceptClbck += ArenaAccepted;
            m_ChatLogsButton.m_OnBtnClickClbck += OnChatLogsClick;
            // The disable overlay is visible exactly when chat logs are off.
            m_ChatLogsDisableImage.ShowElement(!PlayerPrefsHelper.IsChatLogs);
            SetupRegions();
            m_BtnResolution.gameObject.SetActive(false);
            
        }

        private void OnChatLogsClick(ComplexButton button)
        {
            // Toggles relative to the stored preference rather than a local flag, so the button
            // always flips the persisted state.
            GUIManager.Instance.ButtonClick(allow =>
            {
                if (allow)
                {
                    SetChatLogs(!PlayerPrefsHelper.IsChatLogs);
                }
            });
        }

        private void SetChatLogs(bool state)
        {
            // Turning logs on needs a Yes in a confirmation dialog, and nothing changes if it is
            // declined. Turning them off applies at once.
            if (state)
            {
                UnityAction yesAction = () =>
                {
                    PlayerPrefsHelper.IsChatLogs = true;
                    m_ChatLogsDisableImage.ShowElement(false);
                    GUIEventManager.OnEnabledChatLogsClbck(true);
                };

                GUIManager.Instance.OpenYesNo(yesAction, null, LocalizationManager.c_Warn, c_ChatLogs);
            }
            else
            {
                PlayerPrefsHelper.IsChatLogs = false;
                m_ChatLogsDisableImage.ShowElement(true);
                GUIEventManager.OnEnabledChatLogsClbck(false);
            }
        }

        /// <summary>
        /// Pairs the first count regions with the serialized buttons. Extra buttons are hidden, and
        /// regions beyond the button array get no button. Every button, hidden or not, gets the
        /// RegionClick handler.
        /// </summary>
        private void SetupRegions()
        {
            var regionsInfo = CommonParameters.GetRegionsInfo();
            var regions = regionsInfo.GlobalRegions;
            // A null region list counts as zero regions, so all buttons end up hidden.
            int count = regions?.Count ?? 0;
            int maxSize = Mathf.Max(m_BtnRegions.Length, count);
            for (int i = 0; i < maxSize; i++)
            {
                if (i < m_BtnRegions.Length)
                {
                    if (i < count)
                    {
                        m_BtnRegions[i].Hide(false);
                        m_BtnRegions[i].GiveData(regions[i], false);
                    }
                    else
                    {
                        m_BtnRegions[i].Hide(true);
                    }
                    m_BtnRegions[i].m_OnBtnClickClbck += RegionClick;
                }
            }
        }

        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetMosaicActionLocalization(MosaicButton.MosaicAction.Settings);
            m_PlayerIdHdr = LocalizationManager.GetLocalization("win_set_id");
            c_SecondId = LocalizationManager.GetLocalization("win_set_sid");
            c_TimeToNextDay = LocalizationManager.GetLocalization("win_set_ttd");
            m_On = LocalizationManager.GetLocalization("win_set_on");
            m_Off = LocalizationManager.GetLocalization("win_set_off");
            m_Sound = LocalizationManager.GetLocalization("win_set_sound");
            m_Music = LocalizationManager.GetLocalization("win_set_music");
            m_winSetExit = LocalizationManager.GetLocalization("win_set_exit_game");
            m_winSetLeave = LocalizationManager.GetLocalization("win_set_leave");
            m_RegionText.text = LocalizationManager.GetLocalization("win_set_reg");
            m_BtnResolution.SetText(LocalizationManager.GetLocalization("win_rs_r"));
            c_ChatLogs = LocalizationManager.GetLocalization("win_set_logs");
            c_HdrTransOpt = LocalizationManager.GetLocalization("w_st_hto");
            c_MessTransOpt = LocalizationManager.GetLocalization("w_st_mto");
            c_Transfer = LocalizationManager.GetLocalization("w_st_trs");
            c_Change = LocalizationManager.GetLocalization("w_st_chg");
            c_HdrTransForCrystals = LocalizationManager.GetLocalization("w_st_hd_trfcrys");
            c_MsgTransForCrystals = LocalizationManager.GetLocalization("w_st_ms_trfcrys");
            // The sound and music labels use m_On, m_Off, m_Sound and m_Music, so they must be
            // rebuilt after those strings are loaded just above.
            SetSoundText(); SetMusicText();
            for (int i = 0; i < m_BtnRegions.Length; i++)
            {
                m_BtnRegions[i].Localize();
            }
        }

        protected override void Start()
        {
            base.Start();
            m_BtnSound.m_Button.onClick.AddListener(ChangeSound);
            m_BtnMusic.m_Button.onClick.AddListener(ChangeMusic);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Evaluated once and passed on, so the leave button and the region group agree on the
            // same planet state.
            bool onMyPlanet = GUIManager.m_MyGameManager.IsOnMyPlanet();
            SetLeave(onMyPlanet);
            SetPlayerInfo();
            SetRegions(onMyPlanet);
            SetAudio();
        }

        public override void UpdateObject(float time)
        {
            // Counts the remaining seconds down by the frame time. The label is only redrawn when
            // the short-form value changes, not every frame.
            m_PrevTimeCurr -= time;
            m_CashedTime = (int)m_PrevTimeCurr;
            m_CashedTime = SunnyFunctions.ConvertTimeToShortForm(m_CashedTime);
            if (m_PrevTime != m_CashedTime)
            {
                SetTimeToNextDay(m_CashedTime);
            }
        }

        private void SetLeave(bool onMyPlanet)
        {
            m_BtnLeave.SetText(onMyPlanet ? m_winSetExit : m_winSetLeave);
            // On the player's own planet the leave button is hidden. Elsewhere it shows the leave
            // text.
            m_BtnLeave.Hide(onMyPlanet);
        }

        private void SetPlayerInfo()
        {
            // The region prefix goes both into the displayed id and into the refresh-time lookup
            // below.
            string prefix = PlayerPrefsHelper.GetRegionPrefix();
            m_PlayerId.text = m_PlayerIdHdr + ": " + prefix + " " + GUIManager.m_MyGameManager.m_LandLord.PlayerId;
            string oldLogin = PlayerPrefsHelper.GetOldLogin();
            // The second id line is shown only when an old login is stored.
            if (string.IsNullOrEmpty(oldLogin))
            {
                m_SecondPlayerId.gameObject.SetActive(false);
            }
            else
            {
                m_SecondPlayerId.gameObject.SetActive(true);
                m_SecondPlayerId.text = StringBuffer.GetConcatString(c_SecondId, " ", oldLogin);
            }
            SetServerUpdateTime(prefix);
        }

        /// <summary>
        /// Finds the next daily refresh. It strips the hour, minute and second from the current UTC
        /// time to get today's midnight, then adds the region's refresh hour. If that moment has
        /// already passed, it moves one day ahead. Example: now 14:30:10 with refresh hour 3 gives
        /// today 03:00, which is past, so tomorrow 03:00, about 44990 seconds away.
        /// </summary>
        private void SetServerUpdateTime(string region)
        {
            int hoursOffset = CommonParameters.GetTimingsInfo().GetRefreshHour(region);
            

            var uctDateTime = System.DateTime.UtcNow;
            System.DateTime nextUpdatesTime = System.DateTime.UtcNow.AddHours(-uctDateTime.Hour);
            nextUpdatesTime = nextUpdatesTime.AddMinutes(-nextUpdatesTime.Minute);
            nextUpdatesTime = nextUpdatesTime.AddSeconds(-nextUpdatesTime.Second);
            nextUpdatesTime = nextUpdatesTime.AddHours(hoursOffset);
            if (uctDateTime > nextUpdatesTime)
            {
                nextUpdatesTime = nextUpdatesTime.AddDays(1);
            }

            var differenceTime = (nextUpdatesTime - uctDateTime).TotalSeconds;

            // Seeds the counter that UpdateObject then decrements.
            m_PrevTimeCurr = differenceTime;
            int diffTimeShort = SunnyFunctions.ConvertTimeToShortForm((int) m_PrevTimeCurr);
            SetTimeToNextDay(diffTimeShort);
        }

        private void SetTimeToNextDay(int time)
        {
            // Stores the shown value so UpdateObject can skip redraws until the short form
            // changes.
            m_PrevTime = time;
            m_TimeToNextDay.text = StringBuffer.GetConcatString(c_TimeToNextDay, " ", LocalizationManager.GetTimeLocalization(m_PrevTime));
        }

        private void SetRegions(bool onMyPlanet)
        {
            // Region switching is offered only on the player's own planet.
            m_GrRegions.gameObject.SetActive(onMyPlanet);

            if (onMyPlanet)
            {
                UpdateRegions();
            }
        }

        private void SetAudio()
        {
            m_BtnSound.SetState(PlanetAmbientSounds.IsSoundOn());
            m_BtnMusic.SetState(BackgroundMusic.IsMusicOn());
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            // Copies the action and clears it before dispatching, so it runs at most once even if
            // the window reopens during Transfer or SwitchCreate.
            var regionAction = m_RAType;
            ClearRegionAction();
            switch (regionAction)
            {
                case RegionAction.None: break;
                case RegionAction.Transfer: Transfer(); break;
                case RegionAction.Switch: SwitchCreate(); break;
            }
        }

        private void ClearRegionAction()
        {
            m_RAType = RegionAction.None;
        }

        private void UpdateRegions()
        {
            for (int i = 0; i < m_BtnRegions.Length; i++)
            {
                m_BtnRegions[i].UpdateCurrRegion();
            }
        }

        private void RegionClick(ComplexButton cbtn)
        {
            RegionButton rbtn = cbtn as RegionButton;
            // The party check runs whether or not the click is allowed. A player in a party only
            // gets a message, and nothing else happens.
            GUIManager.Instance.ButtonClick(allow =>
            {
                bool inParty = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo().HasParty(true);
                if (inParty)
                {
                    GUIEventManager.OnMessageShow(LocalizationManager.c_CantInParty, GUICanvasMessage.Kind.Normal);
                    return;
                }
                // Clicking the region the player is already in does nothing.
                bool imOn = string.Equals(rbtn.m_Region, PlayerPrefsHelper.GetRegionPrefix());
                if (allow && !imOn)
                {
                    m_RegionToChange = rbtn.m_Region;
                    // Players who can transfer get the transfer-or-change picker. Everyone else
                    // goes straight to the change-region dialog.
                    bool transfer = GUIManager.m_MyGameManager.m_LandLord.CanTransfer();
                    if (transfer)
                    {
                        NewTransferLogic();
                    }
                    else
                    {
                        SwitchCreate();
                    }
                }
            });
        }

        private void NewTransferLogic()
        {
            // Nothing to offer without a chosen region, for example after OnDisable cleared it.
            if (string.IsNullOrEmpty(m_RegionToChange))
            {
                return;
            }

            // The picker callbacks only record the choice and its region, which OnDisable may
            // have cleared meanwhile. OnOpen carries it out once this window is back.
            string region = m_RegionToChange;
            UnityAction actTrans = () => {m_RAType = RegionAction.Transfer; m_RegionToChange = region;};
            UnityAction actChange = () => {m_RAType = RegionAction.Switch; m_RegionToChange = region;};
            string text = c_MessTransOpt;
            text = text.Replace("[region2]", m_RegionToChange);
            GUIManager.Instance.OpenPickTransferOrChange(actTrans, actChange, c_HdrTransOpt, text, c_Transfer, c_Change);
        }

        /// <summary>
        /// Opens the change-region confirmation, which calls ChangeRegion.
        /// </summary>
        private void SwitchCreate()
        {
            GUIManager.Instance.OpenChangeRegion(ChangeRegion);
        }

        /// <summary>
        /// Reads the current prefix for analytics before SetRegionPrefix overwrites it. Swapping
        /// these steps would log the new region as both source and target.
        /// </summary>
        private void ChangeRegion()
        {
            var id = GUIManager.m_MyGameManager.m_LandLord.PlayerId;
            string playerName = GUIManager.m_MyGameManager.m_LandLord.m_PlayerName;
            string fromregion = PlayerPrefsHelper.GetRegionPrefix();
            string toregion = m_RegionToChange;
            AnalyticsEvents.RegionChange(id, playerName, fromregion, toregion);
            PlayerPrefsHelper.SetRegionPrefix(m_RegionToChange);
            GUIManager.Instance.GoToLobby();
        }

        /// <summary>
        /// Takes the configured transfer price and sets it to zero when a free transfer is
        /// available. It fills the [region1], [region2] and [count] placeholders with the localized
        /// names and the free-transfer count, then asks for confirmation, which calls InitTransfer.
        /// </summary>
        private void Transfer()
        {
            m_TmpPrice = CommonParameters.GetTransferInfo().GetPrice();
            if (GUIManager.m_MyGameManager.m_LandLord.CanTransferForFree())
            {
                m_TmpPrice.m_Value = 0;
            }
            string curregion = LocalizationManager.GetServerLocalization(PlayerPrefsHelper.GetRegionPrefix(), false);
            string toregion = LocalizationManager.GetServerLocalization(m_RegionToChange, false);
            string text = c_MsgTransForCrystals.Replace("[region1]", curregion);
            text = text.Replace("[region2]", toregion);
            text = text.Replace("[count]", CommonParameters.GetTransferInfo().GetFreeTransfersCount().ToString());
            GUIManager.Instance.OpenUseCrystalsForAnything(m_TmpPrice, InitTransfer, c_HdrTransForCrystals, text);
        }

        private void InitTransfer()
        {
            // The wait indicator stays on until TransferAnswer turns it off.
            GUIManager.Instance.SwitchWait(true);
            GUIManager.m_MyGameManager.m_RequestManager.TransferPlayer(m_RegionToChange, TransferAnswer);
        }

        private void TransferAnswer(BaseRequest request)
        {
            // The wait indicator is cleared on every outcome. Only success logs the transfer and
            // returns to the lobby; any other status leaves the window as it is.
            GUIManager.Instance.SwitchWait(false);
            if (request.m_Status == RequestStatus.Success)
            {
                var id = GUIManager.m_MyGameManager.m_LandLord.PlayerId;
                string playerName = GUIManager.m_MyGameManager.m_LandLord.m_PlayerName;
                string fromregion = PlayerPrefsHelper.GetRegionPrefix();
                string toregion = m_RegionToChange;
                string impount = m_TmpPrice.m_Value.ToString();
                AnalyticsEvents.TransferToRegion(id, playerName, fromregion, toregion, impount);
                GUIManager.Instance.GoToLobby();
            }
        }

        private void SetSoundText()
        {
            m_TextSound.text = StringBuffer.GetConcatString(m_Sound, ": ", PlanetAmbientSounds.IsSoundOn() ? m_On : m_Off);
        }

        private void SetMusicText()
        {
            m_TextMusic.text = StringBuffer.GetConcatString(m_Music, ": ", BackgroundMusic.IsMusicOn() ? m_On : m_Off);
        }

        /// <summary>
        /// The label is rebuilt after the change so it reads the new on/off state.
        /// </summary>
        private void ChangeSound()
        {
            PlanetAmbientSounds.ChangeSoundsVolume();
            SetSoundText();
        }

        private void ChangeMusic()
        {
            BackgroundMusic.ChangeMusicState();
            SetMusicText();
        }

        /// <summary>
        /// Each arena event handler subscribed in Awake forwards to CheckArenaQueue.
        /// </summary>
        private void ArenaRequested()
        {
            CheckArenaQueue();
        }

        private void ArenaCanceled()
        {
            CheckArenaQueue();
        }

        private void ArenaConfirmFailed(bool excluded)
        {
            CheckArenaQueue();
        }

        private void ArenaConfirmed(string scene, int time)
        {
            CheckArenaQueue();
        }

        private void ArenaAccepted()
        {
            CheckArenaQueue();
        }

        private void CheckArenaQueue()
        {
        }

        private void OnResolutionButton(ComplexButton complexButton)
        {
            GUIManager.Instance.ButtonClick(allow =>
            {
                if (allow)
                {
                    HideAndOpen(WindowType.ResolutionSelect);
                }
            });

        }

        private void OnEscapeButton(ComplexButton complexButton)
        {
            // Read before the click callback runs, so the branch follows the planet state at the
            // moment of the click.
            bool isOnPlanet = GUIManager.m_MyGameManager.IsOnMyPlanet();
            GUIManager.Instance.ButtonClick(allow =>
            {
                if (allow)
                {
                    if (isOnPlanet)
                    {
                        GUIManager.Instance.OpenAskToExit(m_OnExitAction);
                    }
                    else
                    {
                        // Away from the home planet, the button sends the player home and also
                        // closes this window.
                        GUIManager.Instance.GoToPlanet();
                        OnBtnExit();
                    }
                }
            });
        }

        protected override void OnBackground()
        {
            base.OnBackground();
        }

        protected override void OnBtnExit()
        {
            GUIManager.Instance.ButtonClick(allow =>
            {
                if (allow)
                {
                    CloseAndOpenPrev(true);
                }
            });

        }

        /// <summary>
        /// Clears the pending region and action whenever the window is disabled. This is why
        /// NewTransferLogic has its picker callbacks restore the region.
        /// </summary>
        protected override void OnDisable()
        {
            m_RegionToChange = string.Empty;
            ClearRegionAction();
        }
    }
}
