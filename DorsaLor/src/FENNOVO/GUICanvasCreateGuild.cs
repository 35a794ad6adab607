/*
 * Creates a guild. The name is validated, the price is checked, and a CreateGuild request is sent
 * with the guild type, a league-and-division requirement and the description. The window stays
 * locked with SwitchWait until a response, a create-failure event or a guild-init event unlocks
 * it. The price on the create button is refreshed on UpdateContent and on money changes while the
 * page is active. If the player cannot afford it, the crystal window is opened with
 * PurchaseApproved as its continuation.
 */
using static DorsaLor.Guild.GuildApi;
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Network;
using DorsaLor.League;

namespace FENNOVO
{
    public class GUICanvasCreateGuild : GUICanvasPage
    {
        public Text m_GuildName;
        public InputField m_FldGuildName;
        public Text m_FldGuildNamePlHolder;
        public Text m_GuildDescr;
        public InputField m_FldGuildDescr;
        public Text m_FldGuildDescPlHolder;
        public CashButton m_BtnCreateGuild;

        public Text m_LblCreateGuild;

        public LeagueValue m_LeagueValue;

        public GuildTypeValue m_GuildTypeValue;

        /// <summary>
        /// Static error texts formatted in Localize with the limits 3 and 20, which match the
        /// length checks in CreateGuild.
        /// </summary>
        static string m_MaxS;
        static string m_MinS;

        protected override void Awake()
        {
            m_WType = WindowType.CreateGuild;
            base.Awake();

            m_BtnCreateGuild.m_OnBtnClickClbck += CreateGuild;

            GUIEventManager.m_OnGuildInitClbck += GuildInit;
            GUIEventManager.m_CreateGuildFailClbck += GuildCreateFail;
            GUIEventManager.m_OnResourceChgClbck += ResourceChange;

            // This 20-character input limit matches the maximum checked in CreateGuild.
            m_FldGuildName.characterLimit = 20;

            m_LeagueValue.Show();
            m_GuildTypeValue.Show();
        }

        public override void Localize()
        {
            m_LeagueValue.Localize();
            m_GuildTypeValue.Localize();

            m_GuildName.text = LocalizationManager.GetLocalization("win_gm_guilded_gn");
            m_GuildDescr.text = LocalizationManager.GetLocalization("win_gm_guilded_gd");
            m_LblCreateGuild.text = LocalizationManager.GetLocalization("win_gm_cr_create");

            m_MinS = string.Format(LocalizationManager.GetLocalization("win_mn_s"), 3);
            m_MaxS = string.Format(LocalizationManager.GetLocalization("win_mx_s"), 20);

            m_FldGuildNamePlHolder.text = LocalizationManager.GetLocalization("win_gm_cr_fn");
            m_FldGuildDescPlHolder.text = LocalizationManager.GetLocalization("win_gm_cr_fd");
        }

        public override void UpdateContent()
        {
            SetDefaultGuildInfo();
        }

        void SetDefaultGuildInfo()
        {
            m_BtnCreateGuild.SetInfo(CommonParameters.GetPriceForGuildCreation());
        }

        /// <summary>
        /// GuildInit, GuildCreateFail and OnCreateGuildResponse all release the wait lock, so
        /// whichever arrives unlocks the window.
        /// </summary>
        void GuildInit()
        {
            LockWindow(false);
        }

        void GuildCreateFail()
        {
            LockWindow(false);
        }

        /// <summary>
        /// The checks run in order and the first failure shows its message and stops: the player's
        /// name must have been changed, then the guild name must be non-empty, pass IsNameNormal,
        /// and be 3 to 20 characters long. Example: "ab" reaches the length check and shows m_MinS.
        /// cbtn is never read, so HandleEnter can pass null.
        /// </summary>
        void CreateGuild(ComplexButton cbtn)
        {
            if (!GUIManager.m_MyGameManager.m_LandLord.WasNameChanged())
            {
                GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("win_gm_guildcr_cn"), GUICanvasMessage.Kind.Normal);
                return;
            }
            if (string.IsNullOrEmpty(m_FldGuildName.text))
            {
                GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("win_gm_guildcr_bn"), GUICanvasMessage.Kind.Normal);
            }
            else if (!CommonParameters.IsNameNormal(m_FldGuildName.text))
            {
                GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("win_cn_ul"), GUICanvasMessage.Kind.Normal);
            }
            else if (m_FldGuildName.text.Length < 3)
            {
                GUIEventManager.OnMessageShow(m_MinS, GUICanvasMessage.Kind.Normal);
            }
            else if (m_FldGuildName.text.Length > 20)
            {
                GUIEventManager.OnMessageShow(m_MaxS, GUICanvasMessage.Kind.Normal);
            }
            else
            {
                GUIManager.m_Instance.ButtonClick((allow) =>
                {
                    if (allow)
                    {
                        // With enough resources the request is sent at once; otherwise
                        // PurchaseApproved is handed to the crystal-purchase window to run later.
                        if (GUIManager.m_MyGameManager.m_LandLord.IsResourcesEnough(CommonParameters.GetPriceForGuildCreation()))
                        {
                            PurchaseApproved();
                        }
                        else
                        {
                            GUIManager.m_Instance.OpenCreateGuildForCrystals(PurchaseApproved);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Reads guild type, league and division at send time, so changes made while the crystal
        /// window was open are included.
        /// </summary>
        void PurchaseApproved()
        {
            GuildType guildType = m_GuildTypeValue.GetGuildType();
            League league = m_LeagueValue.GetLeague();
            int division = m_LeagueValue.GetDivision();

            GameManager gManager = GUIManager.m_MyGameManager;
            gManager.m_RequestManager.CreateGuild(gManager.GetPlayerInfo().CurChar, m_FldGuildName.text, guildType, GetGuildDescription(),
                new GuildRequirements(league, division),
                OnCreateGuildResponse);

            LockWindow(true);
        }

        void OnCreateGuildResponse(BaseRequest request)
        {
            LockWindow(false);
        }

        /// <summary>
        /// A null or empty field is sent as string.Empty.
        /// </summary>
        string GetGuildDescription()
        {
            if (string.IsNullOrEmpty(m_FldGuildDescr.text))
            {
                return string.Empty;
            }

            return m_FldGuildDescr.text;
        }

        /// <summary>
        /// Ignored while inactive; only Money changes refresh the price shown on the button.
        /// </summary>
        void ResourceChange(StorageType type, int currAmount, int maxAmount)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (type == StorageType.Money)
            {
                m_BtnCreateGuild.SetInfo(CommonParameters.GetPriceForGuildCreation());
            }
        }

        void LockWindow(bool lc)
        {
            GUIManager.m_Instance.SwitchWait(lc);
        }

        /// <summary>
        /// The Enter key takes the same validation and purchase path as the button.
        /// </summary>
        public override void HandleEnter()
        {
            CreateGuild(null);
        }
    }
}
