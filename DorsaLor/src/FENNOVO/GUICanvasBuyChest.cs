/*
 * Shows a dialog describing one chest: its name, how many scrolls it gives in the player's league,
 * which rarities are guaranteed, its coin range, its skin chance and its price. The two public
 * SetParams overloads choose the chest and the mode. A scroll-task entry shows the information
 * with only an OK button, while a shop entry shows a buy button. Both overloads then call the
 * private SetParams, which fills every field and stores m_Price. Buying first checks resources
 * against m_Price and then waits for the click confirmation before asking the player object to buy
 * m_ChestId.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using DorsaLor.Quests.Info.ScrollTask;
using DorsaLor.Info;

namespace FENNOVO
{
    public class GUICanvasBuyChest : GUICanvasDialogBox
    {
        public CommonButton m_BtnEscape;

        public Text m_Header;

        public Text m_HeaderUp;
        public Text m_CountUp;
        public RectTransform m_RewardUnnyPanel;
        public Text m_RewardUnnyHeader;
        public Text m_RewardUnnyC;

        public Text m_HeaderDown;
        public RectTransform m_GuarantyPanel;
        public List<RewardScrollInfo> m_GuarantyInfos;
        public Text m_EpicChanceText;
        public Text m_SkinChanceText;

        public CashButton m_BtnBuyChest;
        public CommonButton m_BtnOk;

        /// <summary>
        /// Index of the chest on show. It is cast to PrefabManager.ChestType to get the chest's
        /// name and passed to DropChests for the price and the purchase. OnDisable resets it to -1.
        /// </summary>
        private int m_ChestId = 0;

        /// <summary>
        /// Cost that BuyChest checks. It starts as zero crystals and is replaced by the league
        /// price in SetParams.
        /// </summary>
        private Price m_Price;

        /// <summary>
        /// Localized header template with one placeholder, which receives the chest name in buy
        /// mode. Localize must have run before SetParams uses it.
        /// </summary>
        private string m_Buy;
        private string m_SkinChance;


        protected override void Awake()
        {
            m_WType = WindowType.BuyChest;
            base.Awake();

            m_BtnEscape.onClick.AddListener(OnBtnExit);
            m_BtnBuyChest.m_OnBtnClickClbck += BuyChest;
            m_BtnOk.onClick.AddListener(OnBtnExit);

            // Gives BuyChest a valid price before any SetParams call.
            m_Price = new Price(PriceType.Crystals,0);
        }

        public override void Localize()
        {
            m_Buy = LocalizationManager.GetLocalization("win_buy");

            m_EpicChanceText.text = LocalizationManager.GetLocalization("win_bc_ch") + ":";

            m_HeaderUp.text = LocalizationManager.GetLocalization("win_bc_hu");
            m_HeaderDown.text = LocalizationManager.GetLocalization("win_bc_hd");

            m_RewardUnnyHeader.text = LocalizationManager.GetLocalization("rs_Unics") + ":";
            m_SkinChance = LocalizationManager.GetLocalization("win_bc_hs");
        }


        public override void HandleEnter()
        {
            // Enter runs the same purchase path as the buy button. BuyChest does not use the
            // button argument.
            BuyChest(null);
        }

        private void BuyChest(ComplexButton cbtn)
        {
            // The resource check runs before the confirmation, so a short balance shows its error
            // at once and no confirmation is requested.
            InstanceErrors error = GUIManager.m_MyGameManager.m_LandLord.IsResourcesEnoughWithError(m_Price);
            if(error != InstanceErrors.NoError)
            {
                GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(error), GUICanvasMessage.Kind.Normal);
                return;
            }

            GUIManager.m_Instance.ButtonClick(delegate(bool allow) 
            {
                if(allow)
                {
                    // The purchase uses the chest id stored by the last SetParams call. The window
                    // closes only when the purchase returns NoError; otherwise it stays open.
                    InstanceErrors erro = GUIManager.m_MyGameManager.m_MyPlayer.BuyChest(m_ChestId);
                    if(erro == InstanceErrors.NoError)
                    {
                        CloseAndOpenPrev();
                    }
                }

            }, true);
        }


        public void SetParams(ScrollTaskCommonInfo scrollTask)
        {
            if(scrollTask == null)
            {
                return;
            }

            // A scroll task names its chest, so the name is mapped back to the index that the shop
            // overload receives directly.
            m_ChestId = DropChests.GetIndexByName(scrollTask.Group.ChestName);

            SetParams(false);

            m_BtnOk.ShowElement(true);
            m_BtnBuyChest.ShowElement(false);
        }


        public void SetParams(ShopParameters.ChestPurchase chest)
        {
            if(chest == null)
            {
                return;
            }

            m_ChestId = chest.m_ChestId;
            SetParams(true);

            m_BtnOk.ShowElement(false);
            m_BtnBuyChest.ShowElement(true);
        }

        private void SetParams(bool showBuyText)
        {
            if(showBuyText)
            {
                // In buy mode the localized chest name fills the template's placeholder; the other
                // branch shows the plain name.
                m_Header.text = string.Format(m_Buy, LocalizationManager.GetLocalization(StringBuffer.GetStringFromEnum((PrefabManager.ChestType)m_ChestId)));
            }
            else    
            {
                m_Header.text = LocalizationManager.GetLocalization(StringBuffer.GetStringFromEnum((PrefabManager.ChestType)m_ChestId));
            }


            PlayerLeagueInfo leagueInfo = GUIManager.m_MyGameManager.m_LandLord.GetLeagueInfo();

            // The key for the league tables below is the enum name of m_ChestId.
            string chestName = DropChests.GetChestRealName(StringBuffer.GetStringFromEnum((PrefabManager.ChestType)m_ChestId));

            CommonParameters.ScrollsInfo scrollsInfo = CommonParameters.GetScrollsInfo();
            // Number of scrolls this chest gives at the player's league. It scales the guaranteed
            // counts and is shown as, for example, "x4".
            int inLeague = scrollsInfo.GetScrollsInChestInfo().GetScrollsInChestForLeague(leagueInfo.GetLeague()).GetScrollsForChest(chestName);

            m_CountUp.text = StringBuffer.GetConcatString("x", inLeague.ToString());

            SetupGuarantyInfos(chestName, inLeague);


            // The price depends on the league, so it is refreshed every time a chest is shown and
            // handed to the buy button for display.
            m_Price = DropChests.GetPriceForChest(m_ChestId, leagueInfo.GetLeague());

            m_BtnBuyChest.SetInfo(m_Price);


            CommonParameters.CoinsFromLeagueChestRangeInfo range = scrollsInfo.GetCoinsDropInfo().GetMaxCoinsFromChestInfo().GetMaxCoinsFromChestInfo(GameManager.GetGameManager().GetPlayerInfo().GetLeagueInfo().GetLeague()).GetCoinsRange(chestName);

            // Shown as from-to, for example "10-25". The panel is hidden when the upper bound is
            // 0.
            m_RewardUnnyC.text = range.GetCoinsFrom() + "-" + range.GetCoinsTo();
            m_RewardUnnyPanel.ShowElement(range.GetCoinsTo() > 0);


            float skinChance = ShopParameters.GetSkinsChancesInfo().GetSkinsInChestForLeague(leagueInfo.GetLeague()).GetChanceForChest(chestName);
            // The skin check is the last step, so the early return skips only the skin label.
            if(skinChance <= 0)
            {
                m_SkinChanceText.ShowElement(false);
                return; // do not show skinChance if there is not skins in chest

            }

            m_SkinChanceText.text = m_SkinChance + " " + skinChance + "%";
            m_SkinChanceText.ShowElement(true);
        }

        private void SetupGuarantyInfos(string chestName, int inLeague)
        {
            CommonParameters.ScrollsInfo scrollsInfo = CommonParameters.GetScrollsInfo();

            int listCounter = 0;

            int epicChanceCounter = 0;
            int guarantyCounter = 0;

            // Walks the rarity values 0 to 3 and skips None and Count. listCounter advances only
            // for the rarities that are kept, so the m_GuarantyInfos slots are filled in rarity
            // order and the list must hold one slot for each kept rarity.
            for (int rarity = 0; rarity < 4; rarity++)
            {
                ScrollRarity curScroll = (ScrollRarity)rarity;

                if(curScroll == ScrollRarity.None || curScroll == ScrollRarity.Count)
                {
                    continue;
                }

                // The guarantee is a percent per scroll, scaled by the scroll count. For example,
                // 50 percent with 4 scrolls gives 50 × 0.01 × 4 = 2, shown as "x2". 20 percent
                // with 4 scrolls gives 0.8, which truncates to 0 and hides that slot.
                float guaranteedChance = scrollsInfo.GetChanceByRarityInfo().GetRarityChanceInfo(curScroll).GetGuaranteeChanceForChest(chestName) * 0.01f * inLeague;

                m_GuarantyInfos[listCounter].SetInfo(curScroll, StringBuffer.GetConcatString("x", (int)guaranteedChance));
                m_GuarantyInfos[listCounter].gameObject.SetActive((int)guaranteedChance > 0);

                // This counts the untruncated value, so 0.8 is counted here even though its slot
                // above was hidden.
                if(guaranteedChance > 0)
                {
                    guarantyCounter++;
                }

                // When Epic has no whole guaranteed scroll but can still drop from the chest, the
                // epic chance line is shown instead.
                if(curScroll == ScrollRarity.Epic && (int)guaranteedChance <= 0)
                {
                    float inChestChance = scrollsInfo.GetChanceByRarityInfo().GetRarityChanceInfo(ScrollRarity.Epic).GetChanceForChest(chestName);

                    if(inChestChance > 0)
                    {
                        epicChanceCounter++;
                    }
                }

                listCounter++;
            }



            // The whole parent row of the epic label is toggled, not just the label.
            m_EpicChanceText.transform.parent.gameObject.SetActive(epicChanceCounter > 0);

            m_GuarantyPanel.ShowElement(guarantyCounter > 0);
        }

        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick(delegate(bool allow) 
            {
                if(allow)
                {
                    CloseAndOpenPrev();
                }

            }, true);
        }


        protected override void OnDisable()
        {
            // Marks the chest as unset; the next opening depends on a SetParams call to restore
            // it.
            m_ChestId = -1;
        }
    }
}
