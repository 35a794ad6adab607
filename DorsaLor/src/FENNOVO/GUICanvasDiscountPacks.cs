/*
 * Shows the discount-pack window. On enable it collects the player's characters except the Archer,
 * Frost and Mage hero types, switches away from an excluded current hero, and fills one
 * DiscountPackInfo per bundle-type in-app purchase. Pack buttons lead to TryBuy. Purchase and
 * character-switch events from GUIEventManager are forwarded or trigger a refresh only while the
 * window is active. A hero scroll is sized from the collected characters, and UpdateObject counts
 * down to the end of the active shop event. OnDisable clears the character list and the event, so
 * each OnEnable rebuilds them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSONExt;
using DorsaLor.Info;
using DorsaLor;
using CharacterInfo = DorsaLor.Info.CharacterInfo;

namespace FENNOVO
{
	public class GUICanvasDiscountPacks : GUICanvasFloat 
    {
        public Text m_Header;
        public Text m_TimeLeft;
        public Text m_Description;
        public Text m_OnlyOneBundleText;

        public ToggleGroup m_TglGroup;
        public DiscountPackInfo[] m_DiscounPackInfos;

        /// <summary>
        /// Eligible characters keyed by character id. The dictionary's enumeration order decides
        /// both the fallback character and the mapping from scroll page index to character.
        /// </summary>
        private Dictionary<string, CharacterInfo> m_PlayerChars;

        /// <summary>
        /// Set when OnEnable itself switched the character; SwitchChar ignores page selections
        /// while it is true.
        /// </summary>
        private bool m_FakeCharSwitch;

        /// <summary>
        /// Active shop event; while it is null, isUpdateAllowed returns false and UpdateObject is
        /// not run.
        /// </summary>
        private ShopParameters.EventBundlesInfo m_CurrEvent;
        /// <summary>
        /// Starts at -1 so the first positive remaining time always differs and gets written.
        /// </summary>
        private int m_TimePrevLeft = -1;
        private int m_CurrTime;
        public int m_SnapVisMin = 3;
        public int m_SnapVisMax = 6;

        public ScrollSnap m_HeroScroll;

        /// <summary>
        /// The event subscriptions made here are not removed when the window hides, which is why
        /// PackBought and CharSwitch check gameObject.activeSelf themselves.
        /// </summary>
        protected override void Awake() 
        {
            m_WType = WindowType.DiscountPacks;
            base.Awake ();

            m_PlayerChars = new Dictionary<string, CharacterInfo>();

            m_HeroScroll.m_OnInitClbck += HeroScrollInit;
            m_HeroScroll.m_OnSetupSubscriptionClbck += SetupHeroItemSubscription;

            m_BtnBack.onClick.AddListener(Back);

            ShopParameters.RefreshStoreProducts();
            for (int i = 0; i < m_DiscounPackInfos.Length; i++)
	        {
                m_DiscounPackInfos[i].m_BtnPack.m_OnBtnClickCbck += TryBuy;
            }

	        GUIEventManager.m_OnPackBoughtClbck += PackBought;
            GUIEventManager.m_OnSwitchCharacterClbck += CharSwitch;
        }

	    public override void Localize()
	    {
            m_Header.text = LocalizationManager.GetLocalization("win_dp_h");
            m_Description.text = LocalizationManager.GetLocalization("win_dp_ds");
            m_OnlyOneBundleText.text = LocalizationManager.GetLocalization("win_dp_ob");
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Must run before the exclusion check, because the fallback character is the first
            // entry of m_PlayerChars.
            GetCharsWithoutMage();
            m_FakeCharSwitch = false;

            var heroType = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().HeroType;
            // When the current hero is excluded and at least one eligible character exists, it
            // switches to the first enumerated one; with none eligible, the current hero stays.
            if (NeedToExclude(heroType) && m_PlayerChars.Count > 0)
            {
                using (var pc = m_PlayerChars.GetEnumerator())
                {
                    pc.MoveNext();
                    GUIManager.m_MyGameManager.SwitchCharacter(pc.Current.Key);
                    m_FakeCharSwitch = true;  
                }
            }

            // The event is read before the scroll and cards are set up, so UpdateObject has an end
            // time as soon as updates are allowed.
            m_CurrEvent = ShopParameters.GetActiveEvent();
            HeroScrollInit();
            UpdateContent();
        }

        /// <summary>
        /// Walks every in-app purchase in order and gives the i-th Bundle-type purchase to the i-th
        /// card. Bundles beyond the card count are ignored, and cards beyond the bundle count keep
        /// their earlier content.
        /// </summary>
        private void UpdateContent()
        {
            int i = 0;
            foreach (var inapp in ShopParameters.m_AllInApps)
            {
                if (inapp != null && inapp.GetInAppType() == ShopParameters.InAppPurchase.InAppType.Bundle)
                {
                    if (i < m_DiscounPackInfos.Length)
                    {
                        m_DiscounPackInfos[i].SetInfo(inapp);
                        i++;
                    }                   
                }
            }
            
        }

        /// <summary>
        /// The purchase starts only when ButtonClick reports allow; the id comes from the product
        /// handed over by the clicked card's button.
        /// </summary>
        private void TryBuy(ShopParameters.ProductPurchase product)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    ShopParameters.BuyItem(product.m_PurchaseId);
                }
            }, false);
        }

        private void GetCharsWithoutMage()
        {
            using (var pc = GUIManager.m_MyGameManager.GetPlayerInfo().GetCharacters().GetEnumerator())
            {
                while (pc.MoveNext())
                {
                    if(!NeedToExclude(pc.Current.Value.GetPublicInfo().HeroType))
                            m_PlayerChars.Add(pc.Current.Key, pc.Current.Value);
                }
            }
        } 

        private bool NeedToExclude(HeroType ht)
        {
            if (ht == HeroType.Archer || ht == HeroType.Frost || ht == HeroType.Mage)
                return true;

            return false;
        }
        private void HeroScrollInit() 
        {
            SetupScroll(3, 9);
        }

        private void SetupScroll(int vis = 3, int max = 9)
        {
            // Runs only when a player exists, the scroll is initialized and the window is active.
            // The visible count is capped at m_SnapVisMin: with 5 characters and a minimum of 3 it
            // shows 3 of 5, and with 2 characters it shows 2 of 2.
            if (GUIManager.m_MyGameManager.m_MyPlayer != null && m_HeroScroll.isInitialized() && this.gameObject.activeSelf)
            {
                if (!GUIManager.CanUpdateMyPlanetGUI())
                {
                    m_HeroScroll.Hide(true);
                    return;
                }

                m_HeroScroll.Hide(false);
                m_HeroScroll.Setup(m_PlayerChars.Count > m_SnapVisMin ? m_SnapVisMin : m_PlayerChars.Count, m_PlayerChars.Count, PrfUIUnsortBuffered.TglCharNew, true, true);
            }
        }

        /// <summary>
        /// Finds the index-th entry of m_PlayerChars by enumerating; an index past the end leaves
        /// ci null and returns.
        /// </summary>
        private void SetupHeroItemSubscription(GameObject gobj, int index)
        {
            var idx = 0;
            CharacterInfo ci = null;
            string charId = string.Empty;
            using (var pc = m_PlayerChars.GetEnumerator())
            {
                while (pc.MoveNext())
                {
                    if (idx == index)
                    {
                        charId = pc.Current.Key;
                        ci = pc.Current.Value;
                        break;
                    }
                    idx++;
                }
            }

            if (ci == null)
                return;
         }
	    
	    /// <summary>
	    /// While the window is hidden the event is ignored; otherwise the wait indicator is cleared
	    /// and the result is handed to GUIManager.
	    /// </summary>
	    private void PackBought(string packName, int crystalCount, List<HeroType> heroes, bool success)
	    {
	        if (!gameObject.activeSelf)
	            return;

            GUIManager.m_Instance.SwitchWait(false);
            GUIManager.m_Instance.PackBought(packName, crystalCount, heroes, success);
	    }

        public override bool isUpdateAllowed() {
            return base.isUpdateAllowed() && m_CurrEvent != null;
        } 

        public override void UpdateObject (float time)
        {
            // Remaining seconds until the event end, converted by ConvertTimeToShortForm. The
            // label changes only when that value is positive and different, so after the end time
            // the last text stays.
            m_CurrTime = SunnyFunctions.ConvertTimeToShortForm((int)m_CurrEvent.GetTo().Value.Subtract(ServerTime.GetUTCDate()).TotalSeconds);
            if (m_CurrTime > 0 && m_TimePrevLeft != m_CurrTime)
            {
                m_TimePrevLeft = m_CurrTime;
                m_TimeLeft.text = LocalizationManager.GetTimeLocalization(m_TimePrevLeft);  
            }

            if (m_HeroScroll.isUpdateAllowed())
            {
                m_HeroScroll.UpdateObject(time);
            }
        }

        /// <summary>
        /// Resolves a scroll page to its CharToggle and switches only when that page's character
        /// differs from the current one. Nothing happens during a planet test attack or after the
        /// automatic switch in OnEnable.
        /// </summary>
        private void SwitchChar(int index)
        {
            if (GUIManager.m_MyGameManager.IsPlanetTestAttack() || m_FakeCharSwitch)
                return;

            var go = m_HeroScroll.GetPage(index);
            var tt = go.GetComponent<CharToggle>();
            if(tt == null)
                return;

            if(string.Equals(tt.m_CharId, GUIManager.m_MyGameManager.m_MyPlayer.m_CharacterId) == false)
                GUIManager.m_MyGameManager.SwitchCharacter(tt.m_CharId);
		}

		/// <summary>
		/// After a successful switch the cards are rebuilt, because UpdateInfo looks up bundles for
		/// the current hero.
		/// </summary>
		private void CharSwitch(bool success, bool afterCreate)
		{
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (success)
            {
                UpdateContent();
            }
		}

        protected override void Back()
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
                                              {
                if (allow)
                {
                    CloseAndOpenPrev(true);
                }
            }, true);
        }

        protected override void OnDisable() 
        {
            m_PlayerChars.Clear();
            m_CurrEvent = null;
        }
    }
}   // FENNOVO.
