/*
 * Runs the pop-up shown after a league change. On enable it reads the current league, division and
 * state, then sets the icon, the Roman division, the header and hint text for that state, and the
 * button label. It also spawns a 3D gladiator whose animation depends on the state. GiveData
 * supplies the drop. When the state is not demotion and a drop exists, the button logs analytics,
 * blocks events for the scroll-chest window and shows the chest. Otherwise it closes back to the
 * previous window. The label is chosen in OnEnable, so the drop must be given before enabling for
 * the button to read as claim. Disabling removes the character.
 */
using DorsaLor;
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.League;
using UnityEngine.Events;
using Info = DorsaLor.Info;


namespace FENNOVO
{
    public class GUICanvasLeagueChange : GUICanvasFloat, IEventable
    {
        public Text m_Header;
        public Text m_Hint;
        public Image m_IcoLeague;
        public Text m_Division;
        public TextButton m_BtnOpen;

        /// <summary>
        /// Character spawned by SwitchChick(true) and removed on disable. The null check keeps a
        /// second copy from being created.
        /// </summary>
        private GameObject m_Gladiator;

        /// <summary>
        /// Static texts filled by Localize and shared by all instances.
        /// </summary>
        private static string m_HdrPrm;
        private static string m_HdrNone;
        private static string m_HdrDemo;

        private static string m_MessPromo;
        private static string m_MessNone;
        private static string m_MessDemo;

        private static string c_Claim;
        private static string c_Ok;

        public LeagueState m_LeagueState;
        public League m_League;
        public int m_DivisionNumber;

        /// <summary>
        /// Drop passed in through GiveData. If the object is not a DropInfo, the cast leaves it
        /// null, and the button then only closes.
        /// </summary>
        private DropChests.DropInfo m_Drop;

        protected override void Awake()
        {
            m_WType = WindowType.LeagueChange;
            base.Awake();
            m_BtnOpen.m_OnBtnClickClbck += OpenChest;
        }

        public override void Localize()
        {
            c_Claim = LocalizationManager.GetLocalization("w_claim");
            c_Ok = LocalizationManager.GetLocalization("win_ok");

            m_HdrPrm = LocalizationManager.c_Gratz;
            m_HdrNone = LocalizationManager.GetLocalization("win_l_hn");
            m_HdrDemo = LocalizationManager.GetLocalization("win_l_hdm");

            m_MessPromo = LocalizationManager.GetLocalization("win_l_mpr");
            m_MessNone = LocalizationManager.GetLocalization("win_l_mn");
            m_MessDemo = LocalizationManager.GetLocalization("win_l_mdm");
        }

        public override void GiveData(object obj)
        {
            m_Drop = obj as DropChests.DropInfo;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Clears any building selection, but only when the building input controller exists.
            if (InputControllerBuildings.m_Instance != null)
            {
                InputControllerBuildings.m_Instance.SelectObject(null);
            }

            Info.PlayerLeagueInfo plInfo = GUIManager.m_MyGameManager.m_LandLord.GetLeagueInfo();
            m_League = plInfo.GetLeague();
            m_DivisionNumber = plInfo.GetDivision();
            m_LeagueState = plInfo.GetState();
            ShowReward();

            SwitchChick(true);
        }

        private void OpenChest(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    // Same test ShowReward uses for the label, so the button's action matches its
                    // text.
                    if (m_LeagueState != LeagueState.Demotion && m_Drop != null)
                    {
                        MarkEventAsShown();
                        // Adds an event blocker tied to the scroll-chest window before that chest
                        // is shown.
                        AddEventBlocker();
                        GUIManager.m_Instance.ShowScrollChest(m_Drop, true);
                    }
                    else
                    {
                        CloseAndOpenPrev(true);
                    }
                }
            }, true);
        }

        public void GetEventData()
        {
        }

        private void ShowReward()
        {
            m_IcoLeague.sprite = GUIPool.m_Instance.GetLeagueImage(m_League);
            m_Division.text = LocalizationManager.GetRomanNumber(m_DivisionNumber);
            if (m_LeagueState != LeagueState.Demotion && m_Drop != null)
            {
                m_BtnOpen.SetText(c_Claim);
            }
            else
            {
                m_BtnOpen.SetText(c_Ok);
            }

            // A state not listed here keeps whatever header and hint text were set before.
            switch (m_LeagueState)
            {
                case LeagueState.Promotion:
                    m_Header.text = m_HdrPrm;
                    m_Hint.text = m_MessPromo;
                    break;
                case LeagueState.None:
                    m_Header.text = m_HdrNone;
                    m_Hint.text = m_MessNone;
                    break;
                case LeagueState.Demotion:
                    m_Header.text = m_HdrDemo;
                    m_Hint.text = m_MessDemo;
                    break;
            }
        }

        public void AddEventBlocker()
        {
            GUIManager.m_Instance.AddEventBlocker(WindowType.ReceiveScrollChest);
        }

        public void MarkEventAsShown()
        {
            AnalyticsEvents.LeaguesUpdate(m_LeagueState, m_League, m_DivisionNumber);
        }

        /// <summary>
        /// Turning on creates the character only if none exists. It plays animation 2 for
        /// promotion, 1 for none and 3 for demotion. Turning off removes it from the screen and
        /// clears the reference.
        /// </summary>
        private void SwitchChick(bool on)
        {
            if (on)
            {
                if (m_Gladiator == null)
                {
                    m_Gladiator = GUI3DWorld.CreateCharacter(PrefabPlanetCharacters.Gladiator,
                        new Vector2(0.15f, 0f), 1f);
                    MobAnimation ma = m_Gladiator.GetComponentInChildren<MobAnimation>();
                    if (ma != null)
                    {
                        switch (m_LeagueState)
                        {
                            case LeagueState.Promotion:
                                ma.PlayAnimation(2);
                                break;
                            case LeagueState.None:
                                ma.PlayAnimation(1);
                                break;
                            case LeagueState.Demotion:
                                ma.PlayAnimation(3);
                                break;
                        }
                    }
                }
            }
            else if (m_Gladiator != null)
            {
                GUI3DWorld.RemoveObjectFromScreen(m_Gladiator);
                m_Gladiator = null;
            }
        }

        protected override void OnDisable()
        {
            SwitchChick(false);
        }
    }
}
