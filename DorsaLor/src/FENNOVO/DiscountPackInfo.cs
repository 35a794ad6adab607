/*
 * Fills one discount-pack card from an in-app purchase. It sets the header, the buy button and the
 * discount percent, then fills a fixed set of item rows from the bundle the shop defines for the
 * current hero. Each row is a BundleItemDescription that picks its icon and text by item type, and
 * all skin items share one row that can report how many skins there are. After filling, active
 * rows are reordered in the hierarchy by a fixed type priority. UpdateButton only refreshes the
 * button, so SetInfo has to run first.
 */
using SimpleJSONExt;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class DiscountPackInfo : MonoBehaviour
    {

		/// <summary>
		/// One serialized row of the card; m_IType is set only at runtime so UpdateInfo can sort
		/// the active rows by item type.
		/// </summary>
		[System.Serializable]
		public class BundleItemDescription {
			[System.NonSerialized]		public ShopParameters.ShopBundleItem.ShopBundleItemType m_IType;

			public GameObject m_Group;
			public RectTransform m_RTrsGroup;
			public Image m_Icon;
			public Text m_Description;

			/// <summary>
			/// The text starts as the raw item value; Chest and PlanetSkin then replace it with
			/// localized text, while Crystals and Magic keep the value and get the matching
			/// resource icon. Types without a case hide the icon.
			/// </summary>
			public void SetInfo(ShopParameters.ShopBundleItem bi) {
				m_IType = bi.GetItemType ();
				m_Description.text = bi.GetValue();

				switch (m_IType) {
				case ShopParameters.ShopBundleItem.ShopBundleItemType.Crystals:
					m_Icon.gameObject.SetActive (true);
					m_Icon.sprite = GUIPool.m_Instance.GetResourceImage( PriceType.Crystals );
					break;
				case ShopParameters.ShopBundleItem.ShopBundleItemType.Magic:
					m_Icon.gameObject.SetActive (true);
					m_Icon.sprite = GUIPool.m_Instance.GetResourceImage( PriceType.Magic );
					break;
				case ShopParameters.ShopBundleItem.ShopBundleItemType.Chest:
					// The icon is enabled but no sprite is assigned here, so it shows whatever
					// sprite the row already holds.
					m_Icon.gameObject.SetActive (true);

					m_Description.text = LocalizationManager.GetLocalization("Chest_" + bi.GetValue());
					break;
				case ShopParameters.ShopBundleItem.ShopBundleItemType.PlanetSkin:
					m_Icon.gameObject.SetActive (false);
					m_Description.text = LocalizationManager.GetDiscPackLocalization(bi.GetValue());
					break;
				default:
					m_Icon.gameObject.SetActive (false);
					break;
				}	
			}

			/// <summary>
			/// Fills the single row that stands for every skin in the bundle: with skinTotal 3 the
			/// text is the "win_dp_cs" format filled with 3, and with 1 it is that skin's own
			/// localized name.
			/// </summary>
			public void SetSkinInfo(ShopParameters.ShopBundleItem bi, int skinTotal) {				
				m_IType = bi.GetItemType ();
				m_Icon.gameObject.SetActive (false);
				if (skinTotal > 1) {
					m_Description.text = string.Format(LocalizationManager.GetLocalization("win_dp_cs"), skinTotal);
				} else {
					m_Description.text = LocalizationManager.GetDiscPackLocalization(bi.GetValue());
				}
			}
		}

		public Text m_Header;
        public InAppButton m_BtnPack;

		public BundleItemDescription[] m_BndltemDscrpts;

		public Text m_DiscHeader;
		public Text m_DiscValue;

	    /// <summary>
	    /// Display priority, top first. UpdateInfo walks this array backwards and moves each match
	    /// to first sibling, so the type moved last (Skin) ends up on top.
	    /// </summary>
	    private static ShopParameters.ShopBundleItem.ShopBundleItemType[] m_ValSort = {
		    ShopParameters.ShopBundleItem.ShopBundleItemType.Skin,
		    ShopParameters.ShopBundleItem.ShopBundleItemType.Magic,
		    ShopParameters.ShopBundleItem.ShopBundleItemType.Crystals,
		    ShopParameters.ShopBundleItem.ShopBundleItemType.Chest,
		    ShopParameters.ShopBundleItem.ShopBundleItemType.PlanetSkin
	    };

        private int m_SkinCounter = 0;

        private void Awake()
	    {
	        m_DiscHeader.text = LocalizationManager.GetLocalization("win_save");
	    }

        public void SetInfo(ShopParameters.InAppPurchase inapp)
	    {
	        m_Header.text = m_Header.text = LocalizationManager.GetLocalization(inapp.m_PurchaseName);

            m_BtnPack.SetInfo(inapp);

			UpdateInfo(inapp);
	    }

		/// <summary>
		/// If the shop has no bundle for the current hero, no row is filled, every row is hidden
		/// and the discount text keeps its previous value.
		/// </summary>
		public void UpdateInfo (ShopParameters.InAppPurchase inapp)
		{
			HeroType currentHero = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter ().GetPublicInfo ().HeroType;
			ShopParameters.ShopBundle shopBundle = ShopParameters.GetBundleInfoForChar (inapp.m_PurchaseName, currentHero);
			int currentItemGroup = 0;
			if (shopBundle != null) {
				m_DiscValue.text = shopBundle.GetDiscount ().ToString () + "%";

				var itemsList = shopBundle.GetItems ();
				// Skins are counted before any row is filled so the one skin row can show the
				// total.
				m_SkinCounter = 0;
				for (int i = 0; i < itemsList.Count; i++) {
					if (itemsList [i].GetItemType () == ShopParameters.ShopBundleItem.ShopBundleItemType.Skin) {
						m_SkinCounter++;
					}
				}

				// needInfo lets only the first skin claim a row; later skins hit continue, so
				// currentItemGroup does not advance for them. Items past the number of rows are
				// dropped.
				bool needInfo = true;
				for (int j = 0; j < itemsList.Count; j++) {
					if (currentItemGroup < m_BndltemDscrpts.Length) {
						if (itemsList [j].GetItemType () == ShopParameters.ShopBundleItem.ShopBundleItemType.Skin) {
							if (needInfo) {
								m_BndltemDscrpts [currentItemGroup].m_Group.SetActive (true);
								m_BndltemDscrpts [currentItemGroup].SetSkinInfo (itemsList [j], m_SkinCounter);
								needInfo = false;
							} else {
								continue;
							}
						} else {
							m_BndltemDscrpts [currentItemGroup].m_Group.SetActive (true);
							m_BndltemDscrpts [currentItemGroup].SetInfo (itemsList [j]);
						}
						currentItemGroup++;
					}
				}
			}

			// Hides rows left over from a bundle that had more items.
			for (int i = currentItemGroup; i < m_BndltemDscrpts.Length; i++) {
				m_BndltemDscrpts [i].m_Group.SetActive (false);
			}
			// Example: active rows Crystals, Skin, Magic. No PlanetSkin or Chest row exists, so
			// Crystals is moved first, then Magic, then Skin, leaving the order Skin, Magic,
			// Crystals. The break moves only the first active row of each type.
			for(int i = m_ValSort.Length - 1; i >= 0; i--) {
				for (int j = 0; j < m_BndltemDscrpts.Length; j++) {
					if (m_BndltemDscrpts [j].m_IType == m_ValSort[i] && m_BndltemDscrpts[j].m_Group.activeSelf) {
						m_BndltemDscrpts [j].m_RTrsGroup.SetAsFirstSibling ();
						break;
					}
				}
			}
		}

		public void UpdateButton()
		{
			m_BtnPack.Refresh ();
		}
	}
}
