/*
 * Season-over window that shows the league and division the player reached, lists that league's
 * season rewards and lets the player claim them. OnEnable fills the layout from the first season
 * place and the season reward table, and spawns a taunting gladiator that OnDisable removes.
 * Claiming goes through GUIManager.ButtonClick. Only when its callback reports allow does it call
 * ClaimMailReward with the message id from GiveData and show a wait overlay. The claim-reward
 * event then clears the overlay, adds an event blocker and, for each mail attachment, plays a
 * resource animation or opens a chest. GiveData must set the message id before the player claims.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Info;
using DorsaLor.League;
using DorsaLor.Mail;

namespace FENNOVO
{
    public class GUICanvasSeasonOver : GUICanvasFloat, IEventable
    {
        public Text m_Header;
        public Text m_SeasonOver;
        public Text m_YouReached;

        public Image m_IcoLeague;
        public Text m_LeagueName;

        public Text m_Reward;

        public GameObject m_GrBuildingReward;
        public Image m_ImgBuilding;
        public Text m_NewBuilding;
        public Text m_BuildingName;

        public GameObject m_GrChestReward;
        public Image m_ImgChest;
        public Text m_ChestName;

        public IcoTextButton_New m_BtnClaim;

        public ResourceInfo[] m_Resources;

        /// <summary>
        /// Screen position passed to every resource animation spawned by ShowResAnimation.
        /// </summary>
        Vector2 m_DefaultAnimScrPos = new Vector2(0.95f, 0.95f);
        GameObject m_Gladiator;

        string m_MessageId;

        /// <summary>
        /// Index of the next free slot in m_Resources. HideAllRewards resets it and
        /// ShowResourceReward advances it.
        /// </summary>
        int m_CurrentResource;

        protected override void Awake()
        {
            // The window type is assigned ahead of base.Awake so it is already in place when the
            // base initialization runs.
            m_WType = WindowType.SeasonOver;
            base.Awake();

            m_BtnClaim.m_OnBtnClickClbck += ClaimReward;


            // The claim result arrives through this global event, not as a return value of
            // ClaimMailReward.
            GUIEventManager.m_OnClaimRewardClbck += RewardClaimResponse;
        }

        public override void Localize()
        {
            m_BtnClaim.GiveData(LocalizationManager.GetLocalization("w_claim"));
            m_Header.text = LocalizationManager.c_Gratz;
            m_SeasonOver.text = LocalizationManager.GetLocalization("w_so_se");
            m_YouReached.text = LocalizationManager.GetLocalization("w_so_rl");
            m_Reward.text = LocalizationManager.GetLocalization("w_so_rw");
            m_NewBuilding.text = LocalizationManager.GetLocalization("w_so_nb");
        }

        public override void GiveData(object obj)
        {
            // A null argument keeps the previous message id; any other non-string value throws on
            // the cast.
            if (obj == null) return;

            m_MessageId = (string)obj;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            ShowReward();
            // The gladiator is spawned each time the window opens; OnDisable removes it.
            SwitchChick(true);
        }

        void ClaimReward(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((bool allow) =>
            {
                if (allow)
                {
                    // Any result other than NoError is shown as a localized message and no wait
                    // overlay appears. On success the overlay stays until RewardClaimResponse
                    // clears it.
                    InstanceErrors err = GameManager.GetGameManager().GetPlayerInfo().GetMyMail().ClaimMailReward(m_MessageId);
                    if (err != InstanceErrors.NoError)
                        GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(err));
                    else
                        GUIManager.m_Instance.SwitchWait(true);
                }
            });
        }

        void RewardClaimResponse(MailMessage message)
        {
            // A response that arrives while this window is hidden is ignored entirely, including
            // clearing the wait overlay.
            if (Hidden) return;

            GUIManager.m_Instance.SwitchWait(false);

            MarkEventAsShown();
            AddEventBlocker();

            ShowResAnimations(message);
        }

        public void GetEventData() { }
        void HideAllRewards()
        {
            m_GrBuildingReward.SetActive(false);
            m_GrChestReward.SetActive(false);

            m_CurrentResource = 0;
            // Every resource slot gets Switch(true) here, while ShowResourceReward calls
            // Switch(false) on a slot when it fills it.
            for (int j = 0; j < m_Resources.Length; j++)
            {
                m_Resources[j].Switch(true);
            }
        }

        void ShowReward()
        {
            HideAllRewards();

            PlayerLeagueInfo plInfo = GUIManager.m_MyGameManager.m_LandLord.GetLeagueInfo();
            List<PlayerLeagueSeasonPlace> ssPlaces = plInfo.GetSeasonsPlace();
            if (ssPlaces == null || ssPlaces.Count == 0) return;

            // Only the first entry of the season places list is displayed.
            PlayerLeagueSeasonPlace ssPlace = ssPlaces[0];
            if (ssPlace == null) return;

            DorsaLor.League.League league = ssPlace.GetLeague();
            int division = ssPlace.GetDivision();

            SetSeasonLeague(league, division);

            CommonParameters.SeasonRewardInfo sRwInfo = CommonParameters.GetSeasonRewardInfo();
            if (sRwInfo == null) return;

            CommonParameters.SeasonRewardInfo.SeasonLeagueRewardInfo leagueReward = sRwInfo.GetLeagueSeasonReward(league);
            if (leagueReward == null) return;

            List<CommonParameters.SeasonRewardInfo.SeasonLeagueReward> rewards = leagueReward.GetRewards();

            // Rewards fill the layout in list order. For example, a crystals reward followed by a
            // unics reward takes resource slots 0 and 1.
            for (int j = 0; j < rewards.Count; j++)
            {
                SetPrize(rewards[j]);
            }
        }

        void SetSeasonLeague(DorsaLor.League.League league, int division)
        {
            m_IcoLeague.sprite = GUIPool.m_Instance.GetLeagueIcon(league);
            m_LeagueName.text = StringBuffer.GetConcatString(LocalizationManager.GetLeagueNameLocalization(league), " ", LocalizationManager.GetRomanNumber(division));
        }

        void SetPrize(CommonParameters.SeasonRewardInfo.SeasonLeagueReward prize)
        {
            if (prize == null) return;

            CommonParameters.SeasonRewardInfo.SeasonLeagueRewardType type = prize.GetRewardType();

            object backValue = prize.GetRewardValue();

            switch (type)
            {
                case CommonParameters.SeasonRewardInfo.SeasonLeagueRewardType.Crystals:
                case CommonParameters.SeasonRewardInfo.SeasonLeagueRewardType.Unics:
                    // The boxed value's type depends on the reward type: int for Crystals and
                    // Unics, string for Chest, and BuildingType for Building. Any other reward
                    // type shows nothing.
                    int value = (int)backValue;

                    PriceType resType = GUICanvasShop.RewardToPrice(type);
                    ShowResourceReward(resType, value);
                    break;
                case CommonParameters.SeasonRewardInfo.SeasonLeagueRewardType.Chest:
                    string chestName = (string)backValue;
                    ShowChestReward(chestName);
                    break;
                case CommonParameters.SeasonRewardInfo.SeasonLeagueRewardType.Building:
                    BuildingType bType = (BuildingType)backValue;
                    ShowBuildingReward(bType);
                    break;
            }
        }

        void ShowResourceReward(PriceType priceType, int value)
        {
            // Resource rewards beyond m_Resources.Length are not shown.
            if (m_CurrentResource < m_Resources.Length && m_CurrentResource >= 0)
            {
                m_Resources[m_CurrentResource].Switch(false);
                m_Resources[m_CurrentResource].SetInfo(priceType, value, false);
                m_CurrentResource++;
            }
        }

        void ShowBuildingReward(BuildingType bType)
        {
            m_GrBuildingReward.SetActive(true);
            m_ImgBuilding.sprite = GUIPool.m_Instance.GetBuildingImg(bType, 0);
            m_BuildingName.text = LocalizationManager.GetBuildingLocalization(bType);
        }

        void ShowChestReward(string chestName)
        {
            m_GrChestReward.SetActive(true);
            // The chest image and name both come from the key "Chest_" plus the chest's index; for
            // example, index 3 gives "Chest_3".
            string storageName = "Chest_" + DropChests.GetIndexByName(chestName);
            m_ImgChest.sprite = GUIPool.m_Instance.GetStorePurchaseImage(storageName);
            m_ChestName.text = LocalizationManager.GetLocalization(storageName);
        }

        public void AddEventBlocker()
        {
            GUIManager.m_Instance.AddEventBlocker(WindowType.ReceiveScrollChest);
        }

        public void MarkEventAsShown()
        {
            //POINT ----- we don't mark Season Reward as Shown ------------
        }

        void ShowResAnimations(MailMessage message)
        {
            MailMessageWithAttachments msgAtt = message as MailMessageWithAttachments;
            if (msgAtt == null) return;

            // Each resource animation starts 0.6 s after the previous one. For example, Crystals,
            // Unics and Magic start at 0, 0.6 and 1.2 s. Chests open immediately and add no delay.
            float delay = 0f;

            List<MailMessageAttachment> attachments = msgAtt.GetAttachments();
            if (attachments != null)
            {
                for (int j = 0; j < attachments.Count; j++)
                {
                    switch (attachments[j].GetAttachmentType())
                    {
                        case MailMessageWithAttachments.AttachmentType.Crystals:
                            // The coroutine runs on the GameManager rather than on this window, so
                            // it keeps running after the window's GameObject is deactivated.
                            GameManager.GetGameManager().StartCoroutine(ShowResAnimation(PriceType.Crystals, delay));
                            delay += 0.6f;
                            break;
                        case MailMessageWithAttachments.AttachmentType.Magic:
                            GameManager.GetGameManager().StartCoroutine(ShowResAnimation(PriceType.Magic, delay));
                            delay += 0.6f;
                            break;
                        case MailMessageWithAttachments.AttachmentType.Unics:
                            GameManager.GetGameManager().StartCoroutine(ShowResAnimation(PriceType.Unics, delay));
                            delay += 0.6f;
                            break;
                        case MailMessageWithAttachments.AttachmentType.Chest:
                            DropChests.DropInfo info = attachments[j].GetValue() as DropChests.DropInfo;
                            if (info != null)
                            {
                                GUIManager.m_Instance.ShowScrollChest(info);
                            }
                            break;
                    }
                }

            }

        }

        /// <summary>
        /// Coroutine wrapper that waits delay seconds and then calls the overload below.
        /// </summary>
        IEnumerator ShowResAnimation(PriceType priceType, float delay)
        {
            yield return new WaitForSeconds(delay);
            ShowResAnimation(priceType);
        }

        void ShowResAnimation(PriceType priceType)
        {
            GameObject obj = GUI3DWorld.CreateResourceAnimation(priceType, m_DefaultAnimScrPos, 0.45f);
            if (obj != null)
            {
                Transform tr = obj.transform;
                // Sets the animation's local rotation to y 0 and z 45 degrees, keeping its x
                // angle.
                Vector3 rot = tr.localEulerAngles;
                rot.y = 0f;
                rot.z = 45f;
                tr.localEulerAngles = rot;
            }
        }

        void SwitchChick(bool on)
        {
            if (on)
            {
                // This guard prevents a second gladiator when OnEnable runs while one already
                // exists.
                if (m_Gladiator == null)
                {
                    m_Gladiator = GUI3DWorld.CreateCharacter(PrefabPlanetCharacters.Gladiator, new Vector2(0.15f, 0f));

                    MobAnimation anim = m_Gladiator.GetComponentInChildren<MobAnimation>();
                    if (anim != null)
                    {
                        anim.PlayAnimation(MobBaseState.EAnimState.Taunt);
                    }
                }
            }
            else
            {
                if (m_Gladiator != null)
                {
                    GUI3DWorld.RemoveObjectFromScreen(m_Gladiator);
                    m_Gladiator = null;
                }
            }
        }

        protected override void OnDisable()
        {
            SwitchChick(false);
        }
    }
}
