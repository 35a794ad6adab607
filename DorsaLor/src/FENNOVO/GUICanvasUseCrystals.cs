/*
 * Shows a confirmation window that spends crystals. One of the SetParams overloads, or GiveData,
 * fills in the header, message and crystal price for a use type, and the Use button then runs the
 * branch of Use that matches that type. Some types first buy the missing Magic or other resource
 * through GUIManager.BuyResources, while others only invoke the stored callback after closing.
 * OnEnable chooses the width from the current type, so the type must be set before the window is
 * activated. OnBeforeAnyCloseOrHide drops the building, the product and the speed-up listener,
 * then resets the type to SpeedUp for the next use.
 */
namespace FENNOVO
{
	using SimpleJSONExt;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;
	public class GUICanvasUseCrystals : GUICanvasScaleWindow
	{
		public enum UseType
		{
			Upgrade,
			SpeedUp,
			Construct,
			BuyResources,
			SearchTargetPlanet,
			CreateGuild,
			BuySkin,
			BuyBuilder,
			BuyPlanetSkin,
			ChargeShip,
			ResearchTalent,
			SpeedUpTalent,
			SpeedUpChest,
			Badge,
			BuyExperience,
			HeroUnlock,
			Anything
		}
		private enum WindowWidth
		{
			Narrow,
			Wide
		}
		/// <summary>
		/// Content widths in UI units: Anything gets Wide and every other type gets Narrow.
		/// </summary>
		private static int c_NarrowWidth = 382;
		private static int c_WideWidth = 800;
		public Text m_Header;
		public Text m_Message;
		public CashButton m_BtnUse;
		public RectTransform m_RTrsContent;
		public VerticalLayoutGroup m_VLayContent;
		private GUICanvasUseCrystals.WindowWidth m_WinWidType;
		private GUICanvasUseCrystals.UseType m_UseType;
		/// <summary>
		/// Amount of resource to buy before the action runs; for SpeedUp it instead holds the
		/// crystal price computed from the remaining construction time.
		/// </summary>
		private int m_BuyResources;
		private int m_PriceInGreenCrystals;
		/// <summary>
		/// Only GiveData can set this to true, and every SetParams overload clears it.
		/// </summary>
		private bool m_HideBuyBtnIfPriceIsZero;
		private BuildingsInfo.BuildingInfoCommon m_BuildingInfo;
		private ShopParameters.ProductPurchase m_Product;
		private UnityAction m_Action;
		private string m_LcBuy;
		private string m_PrCrystals;
		/// <summary>
		/// Scratch copy of sizeDelta, because RectTransform.sizeDelta returns a copy and its x
		/// cannot be assigned in place.
		/// </summary>
		private Vector2 m_VTemp;
		protected override void Awake()
		{
			this.m_WType = GUICanvasWindow.WindowType.UseCrystals;
			base.Awake();
			// Registered once; Use dispatches on whatever m_UseType the most recent setup left
			// behind.
			this.m_BtnUse.onClick.AddListener(new UnityAction(this.Use));
		}
		private void UpdateWidth(GUICanvasUseCrystals.WindowWidth wtype)
		{
			this.m_WinWidType = wtype;
			// Any value other than Wide falls through to the narrow width below.
			switch (this.m_WinWidType)
			{
			case GUICanvasUseCrystals.WindowWidth.Wide:
				this.m_VTemp = this.m_RTrsContent.sizeDelta;
				this.m_VTemp.x = (float)GUICanvasUseCrystals.c_WideWidth;
				this.m_RTrsContent.sizeDelta = this.m_VTemp;
				return;
			}
			this.m_VTemp = this.m_RTrsContent.sizeDelta;
			this.m_VTemp.x = (float)GUICanvasUseCrystals.c_NarrowWidth;
			this.m_RTrsContent.sizeDelta = this.m_VTemp;
		}
		public override void GiveData(params object[] objects)
		{
			// Fewer than four entries leaves the window as the previous setup left it. The
			// expected order is Price, UnityAction, header text, message text, and an optional
			// bool at index 4; a wrong type at any index makes the cast throw
			// InvalidCastException.
			if (objects == null)
			{
				return;
			}
			if (objects.Length < 4)
			{
				return;
			}
			this.m_UseType = GUICanvasUseCrystals.UseType.Anything;
			Price price = (Price)objects[0];
			this.m_Action = (UnityAction)objects[1];
			this.m_Header.text = (string)objects[2];
			this.m_Message.text = (string)objects[3];
			this.m_PriceInGreenCrystals = price.GetCrystalsCountInPrice();
			// A missing index 4 counts as false, so the button is shown even when the price is
			// zero.
			this.HideBuyBtnIfPriceIsZero(objects.Length > 4 && (bool)objects[4]);
			this.SetUpUseButton();
		}
		private void HideBuyBtnIfPriceIsZero(bool hide)
		{
			this.m_HideBuyBtnIfPriceIsZero = hide;
			// When hiding is requested the button is left as it is here; SetUpUseButton decides
			// once the price is known.
			if (!hide)
			{
				this.m_BtnUse.Hide(false);
			}
		}
		private void SetUpUseButton()
		{
			// Example: price 0 with hiding on hides the button, while price 0 with hiding off
			// still shows a button priced 0.
			if (this.m_PriceInGreenCrystals == 0 && this.m_HideBuyBtnIfPriceIsZero)
			{
				this.m_BtnUse.Hide(true);
			}
			else
			{
				this.m_BtnUse.Hide(false);
			}
			this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_PriceInGreenCrystals);
		}
		protected override void OnEnable()
		{
			// GiveData sets Anything and the close reset sets SpeedUp, so only generic GiveData
			// requests get the wide layout.
			if (this.m_UseType == GUICanvasUseCrystals.UseType.Anything)
			{
				this.UpdateWidth(GUICanvasUseCrystals.WindowWidth.Wide);
			}
			else
			{
				this.UpdateWidth(GUICanvasUseCrystals.WindowWidth.Narrow);
			}
		}
		public override void Localize()
		{
			// m_LcBuy is a format string that the SetParams overloads fill with a resource or skin
			// name through string.Format, so it must be loaded before those overloads build their
			// messages.
			this.m_LcBuy = LocalizationManager.GetLocalization("win_buy");
			this.m_PrCrystals = LocalizationManager.GetResourceLocalization(PriceType.Crystals);
		}
		private bool isCrystalsEnough()
		{
			// A price equal to the balance passes; only a strictly larger price shows the
			// not-enough message and returns false.
			if (this.m_PriceInGreenCrystals > GUIManager.m_MyGameManager.m_LandLord.Crystals)
			{
				GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(InstanceErrors.NotEnoughCrystals), GUICanvasMessage.Kind.Normal);
				return false;
			}
			return true;
		}
		private void Use()
		{
			switch (this.m_UseType)
			{
			case GUICanvasUseCrystals.UseType.Upgrade:
			case GUICanvasUseCrystals.UseType.Construct:
				// Buys the first price type of the building's cost in the amount computed by
				// SetParams, then upgrades the building or confirms its construction; when that
				// cost is not Magic, the amount is 0.
				if (!this.isCrystalsEnough())
				{
					return;
				}
				if (this.m_UseType == GUICanvasUseCrystals.UseType.Upgrade)
				{
					GUIManager.m_Instance.BuyResources(this.m_BuildingInfo.m_Price.GetPriceType(0), this.m_BuyResources, this.m_PriceInGreenCrystals, AnalyticsEvents.ResPurchasePlace.Upgrade);
					this.m_CurrBuilding.UpgradeBuilding();
				}
				else
				{
					GUIManager.m_Instance.BuyResources(this.m_BuildingInfo.m_Price.GetPriceType(0), this.m_BuyResources, this.m_PriceInGreenCrystals, AnalyticsEvents.ResPurchasePlace.Construct);
					this.m_CurrBuilding.ConfirmConstruction();
				}
				this.CloseAndOpenPrev(true);
				break;
			case GUICanvasUseCrystals.UseType.SpeedUp:
			{
				// There is no crystal check here; SpeedUpBuilding reports failure through its
				// return value.
				InstanceErrors instanceErrors = this.m_CurrBuilding.SpeedUpBuilding();
				if (instanceErrors != InstanceErrors.None)
				{
					GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(instanceErrors), GUICanvasMessage.Kind.Error);
					// Any other error keeps the window open, while a building that is no longer
					// under construction closes it just as a success does.
					if (instanceErrors != InstanceErrors.BuildingIsNotUnderConstruction)
					{
						return;
					}
					this.CloseAndOpenPrev(true);
				}
				this.CloseAndOpenPrev(true);
				break;
			}
			case GUICanvasUseCrystals.UseType.BuyResources:
				if (!this.isCrystalsEnough())
				{
					return;
				}
				GUIManager.m_Instance.BuyResources(this.m_Product.GetOriginalAmountToBuy().GetPriceType(0), this.m_Product.GetOriginalAmountToBuy().GetResourcesCount(0), this.m_PriceInGreenCrystals, AnalyticsEvents.ResPurchasePlace.Store);
				this.CloseAndOpenPrev(true);
				break;
			case GUICanvasUseCrystals.UseType.CreateGuild:
				// On a shortage the window closes back to the previous one; on success
				// CloseAndOpenPrev(false) runs before the Magic purchase and the callback.
				if (!this.isCrystalsEnough())
				{
					this.CloseAndOpenPrev(true);
					return;
				}
				this.CloseAndOpenPrev(false);
				GUIManager.m_Instance.BuyResources(PriceType.Magic, this.m_BuyResources, this.m_PriceInGreenCrystals, AnalyticsEvents.ResPurchasePlace.Guild);
				if (this.m_Action != null)
				{
					this.m_Action();
				}
				break;
			case GUICanvasUseCrystals.UseType.SearchTargetPlanet:
				if (!this.isCrystalsEnough())
				{
					return;
				}
				GUIManager.m_Instance.BuyResources(PriceType.Magic, this.m_BuyResources, this.m_PriceInGreenCrystals, AnalyticsEvents.ResPurchasePlace.SearchTargetPlanet);
				this.CloseAndOpenPrev(true);
				break;
			case GUICanvasUseCrystals.UseType.BuyPlanetSkin:
				if (!this.isCrystalsEnough())
				{
					this.CloseAndOpenPrev(true);
					return;
				}
				this.CloseAndOpenPrev(false);
				if (this.m_Action != null)
				{
					this.m_Action();
				}
				break;
			// From here on, branches close with Close instead of CloseAndOpenPrev.
			case GUICanvasUseCrystals.UseType.BuyBuilder:
				if (!this.isCrystalsEnough())
				{
					this.Close(true);
					return;
				}
				this.Close(true);
				if (this.m_Action != null)
				{
					this.m_Action();
				}
				break;
			case GUICanvasUseCrystals.UseType.BuySkin:
			// These types buy no resource in this branch; only the callback runs, after the window
			// has closed.
			case GUICanvasUseCrystals.UseType.ChargeShip:
			case GUICanvasUseCrystals.UseType.BuyExperience:
				if (!this.isCrystalsEnough())
				{
					this.CloseAndOpenPrev(true);
					return;
				}
				this.CloseAndOpenPrev(true);
				if (this.m_Action != null)
				{
					this.m_Action();
				}
				break;
			case GUICanvasUseCrystals.UseType.ResearchTalent:
			case GUICanvasUseCrystals.UseType.HeroUnlock:
				// Unlike the other branches, a shortage here shows no message and goes straight to
				// the store's crystal section.
				if (this.m_PriceInGreenCrystals > GUIManager.m_MyGameManager.m_LandLord.Crystals)
				{
					this.Close(true);
					GUIManager.m_Instance.OpenGoToStore(GUICanvasShop.PriceToUI(PriceType.Crystals));
				}
				else
				{
					this.Close(true);
					if (this.m_UseType == GUICanvasUseCrystals.UseType.ResearchTalent)
					{
						// m_BuyResources is the Magic amount that was passed as pr to SetParams;
						// each type tags the purchase with its own analytics place.
						GUIManager.m_Instance.BuyResources(PriceType.Magic, this.m_BuyResources, this.m_PriceInGreenCrystals, AnalyticsEvents.ResPurchasePlace.TalentResearch);
					}
					else
					{
						GUIManager.m_Instance.BuyResources(PriceType.Magic, this.m_BuyResources, this.m_PriceInGreenCrystals, AnalyticsEvents.ResPurchasePlace.HeroUnlock);
					}
					if (this.m_Action != null)
					{
						this.m_Action();
					}
				}
				break;
			case GUICanvasUseCrystals.UseType.SpeedUpTalent:
			case GUICanvasUseCrystals.UseType.SpeedUpChest:
			case GUICanvasUseCrystals.UseType.Badge:
				// Here a shortage shows the not-enough message and then also opens the store.
				if (!this.isCrystalsEnough())
				{
					this.Close(true);
					GUIManager.m_Instance.OpenGoToStore(GUICanvasShop.PriceToUI(PriceType.Crystals));
				}
				else
				{
					this.Close(true);
					if (this.m_Action != null)
					{
						this.m_Action();
					}
				}
				break;
			case GUICanvasUseCrystals.UseType.Anything:
				if (!this.isCrystalsEnough())
				{
					this.Close(true);
					GUIManager.m_Instance.OpenGoToStore(GUICanvasShop.PriceToUI(PriceType.Crystals));
				}
				else
				{
					this.Close(true);
					if (this.m_Action != null)
					{
						this.m_Action();
					}
				}
				break;
			}
		}
		public void SetParams(ShopParameters.ProductPurchase product)
		{
			this.HideBuyBtnIfPriceIsZero(false);
			// The crystal price comes from the product's resource count through
			// GetPriceForResources.
			this.m_UseType = GUICanvasUseCrystals.UseType.BuyResources;
			this.m_Product = product;
			string resourceLocalization = LocalizationManager.GetResourceLocalization(this.m_Product.GetOriginalAmountToBuy().GetPriceType(0));
			this.m_Header.text = resourceLocalization;
			this.m_Message.text = StringBuffer.GetConcatString(new object[]
			{
				string.Format(this.m_LcBuy, resourceLocalization),
				": ",
				this.m_Product.GetOriginalAmountToBuy().GetResourcesCount(0),
				"?"
			});
			this.m_PriceInGreenCrystals = CommonParameters.GetPriceForResources(this.m_Product.GetOriginalAmountToBuy().GetResourcesCount(0));
			this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_PriceInGreenCrystals);
		}
		public void SetParams(BuildingBase building, GUICanvasUseCrystals.UseType type)
		{
			this.HideBuyBtnIfPriceIsZero(false);
			this.m_CurrBuilding = building;
			this.m_UseType = type;
			// Construct prices the building at its current level and SpeedUp prices the remaining
			// time; every other type, Upgrade included, prices the next level through
			// GetUpgradeInfo.
			switch (this.m_UseType)
			{
			case GUICanvasUseCrystals.UseType.Construct:
				this.m_BuildingInfo = BuildingsInfo.GetInfoForLevel(this.m_CurrBuilding.m_BuildingType, this.m_CurrBuilding.m_Level);
				// With no info, nothing is updated, so the text and price from the previous setup
				// remain.
				if (this.m_BuildingInfo != null)
				{
					PriceType priceType = this.m_BuildingInfo.m_Price.GetPriceType(0);
					if (priceType != PriceType.Magic)
					{
						this.m_BuyResources = 0;
					}
					else
					{
						// Only the shortfall is bought. Example: a cost of 500 Magic with 320 in
						// stock gives 180, and the crystal price becomes
						// GetPriceForResources(180).
						this.m_BuyResources = this.m_BuildingInfo.m_Price.GetResourcesCount(0) - GUIManager.m_MyGameManager.m_LandLord.Magic;
					}
					string resourceLocalization = LocalizationManager.GetResourceLocalization(this.m_BuildingInfo.m_Price.GetPriceType(0));
					this.m_Header.text = resourceLocalization;
					this.m_Message.text = StringBuffer.GetConcatString(new object[]
					{
						string.Format(this.m_LcBuy, resourceLocalization),
						": ",
						this.m_BuyResources,
						"?"
					});
					this.m_PriceInGreenCrystals = CommonParameters.GetPriceForResources(this.m_BuyResources);
					this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_PriceInGreenCrystals);
					return;
				}
				break;
			case GUICanvasUseCrystals.UseType.SpeedUp:
				// Closes the window once construction ends; OnBeforeAnyCloseOrHide removes this
				// listener only while the type is still SpeedUp, so the type must not change while
				// the window is open.
				this.m_CurrBuilding.AddUnderConstructChangeListener(new BuildingBase.UnderConstructionChange(this.UnderConstructChange));
				// The remaining time is truncated to an int before pricing.
				this.m_BuyResources = CommonParameters.GetPriceForTime((int)this.m_CurrBuilding.m_ConstructionTimeLeft);
				this.m_Header.text = LocalizationManager.GetLocalization("win_spdup");
				this.m_Message.text = string.Format(LocalizationManager.GetLocalization("win_usecrys_ms_uc"), this.m_PrCrystals);
				this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_BuyResources);
				return;
			default:
				this.m_BuildingInfo = BuildingsInfo.GetUpgradeInfo(this.m_CurrBuilding);
				if (this.m_BuildingInfo != null)
				{
					PriceType priceType = this.m_BuildingInfo.m_Price.GetPriceType(0);
					if (priceType != PriceType.Magic)
					{
						this.m_BuyResources = 0;
					}
					else
					{
						this.m_BuyResources = this.m_BuildingInfo.m_Price.GetResourcesCount(0) - GUIManager.m_MyGameManager.m_LandLord.Magic;
					}
					string resourceLocalization = LocalizationManager.GetResourceLocalization(this.m_BuildingInfo.m_Price.GetPriceType(0));
					this.m_Header.text = resourceLocalization;
					this.m_Message.text = StringBuffer.GetConcatString(new object[]
					{
						string.Format(this.m_LcBuy, resourceLocalization),
						": ",
						this.m_BuyResources,
						"?"
					});
					this.m_PriceInGreenCrystals = CommonParameters.GetPriceForResources(this.m_BuyResources);
					this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_PriceInGreenCrystals);
				}
				break;
			}
		}
		public void SetParams(GUICanvasUseCrystals.UseType type, JSONClass json, string name, UnityAction callback)
		{
			this.HideBuyBtnIfPriceIsZero(false);
			this.m_UseType = type;
			this.m_Action = callback;
			// Only BuySkin fills the window; other types keep the previous texts and price while
			// still replacing the type and callback.
			if (this.m_UseType == GUICanvasUseCrystals.UseType.BuySkin)
			{
				this.m_Header.text = LocalizationManager.GetSkinNameLocalization(name);
				this.m_Message.text = LocalizationManager.GetLocalization("skin_warning");
				Price price = Price.PriceFromJson(json, false);
				// The first count of the JSON price is shown and charged as crystals, whatever its
				// own price type.
				this.m_PriceInGreenCrystals = price.GetResourcesCount(0);
				this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_PriceInGreenCrystals);
			}
		}
		public void SetParams(GUICanvasUseCrystals.UseType type, string name, int priceValue, UnityAction callback)
		{
			this.HideBuyBtnIfPriceIsZero(false);
			this.m_UseType = type;
			this.m_Action = callback;
			// Only BuyPlanetSkin fills the window, and it takes priceValue unchanged as the
			// crystal price.
			if (this.m_UseType == GUICanvasUseCrystals.UseType.BuyPlanetSkin)
			{
				this.m_Header.text = LocalizationManager.GetMosaicActionLocalization(MosaicButton.MosaicAction.PlanetSkin);
				this.m_Message.text = StringBuffer.GetConcatString(new object[]
				{
					string.Format(this.m_LcBuy, LocalizationManager.GetSkinNameLocalization(name)),
					"?"
				});
				this.m_PriceInGreenCrystals = priceValue;
				this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_PriceInGreenCrystals);
			}
		}
		public void SetParams(GUICanvasUseCrystals.UseType type, UnityAction callback, int pr = 0)
		{
			this.HideBuyBtnIfPriceIsZero(false);
			this.m_UseType = type;
			this.m_Action = callback;
			switch (type)
			{
			case GUICanvasUseCrystals.UseType.BuyBuilder:
				this.m_Header.text = LocalizationManager.GetLocalization("win_uc_hdr_bb");
				this.m_Message.text = string.Format(LocalizationManager.GetLocalization("win_usecrys_ms_uc"), this.m_PrCrystals);
				// Prices the next builder, the current count plus one. Example: with 2 builders,
				// the price for builder 3 is charged.
				this.m_PriceInGreenCrystals = CommonParameters.GetBuildersInfo().GetPrice(GUIManager.m_MyGameManager.m_BuildingManager.m_BuildersCount + 1);
				this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_PriceInGreenCrystals);
				return;
			case GUICanvasUseCrystals.UseType.CreateGuild:
			{
				Price priceForGuildCreation = CommonParameters.GetPriceForGuildCreation();
				this.m_BuyResources = priceForGuildCreation.GetResourcesCount(0);
				// As in the building case, only the missing Magic is bought.
				this.m_BuyResources -= GUIManager.m_MyGameManager.m_LandLord.Magic;
				string resourceLocalization = LocalizationManager.GetResourceLocalization(priceForGuildCreation.GetPriceType(0));
				this.m_Header.text = resourceLocalization;
				this.m_Message.text = StringBuffer.GetConcatString(new object[]
				{
					string.Format(this.m_LcBuy, resourceLocalization),
					": ",
					this.m_BuyResources,
					"?"
				});
				this.m_PriceInGreenCrystals = CommonParameters.GetPriceForResources(this.m_BuyResources);
				this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_PriceInGreenCrystals);
				return;
			}
			// BuyExperience, ChargeShip, SpeedUpTalent, SpeedUpChest and Badge take pr directly as
			// the crystal price, so the default pr of 0 shows a button priced 0.
			case GUICanvasUseCrystals.UseType.BuyExperience:
				this.m_Header.text = LocalizationManager.GetLocalization("win_uc_hdr_be");
				this.m_Message.text = string.Format(LocalizationManager.GetLocalization("win_usecrys_ms_uc"), this.m_PrCrystals);
				this.m_PriceInGreenCrystals = pr;
				this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_PriceInGreenCrystals);
				return;
			case GUICanvasUseCrystals.UseType.ChargeShip:
				this.m_Header.text = LocalizationManager.GetLocalization("win_uc_hdr_cs");
				this.m_Message.text = string.Format(LocalizationManager.GetLocalization("win_usecrys_ms_uc"), this.m_PrCrystals);
				this.m_PriceInGreenCrystals = pr;
				this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_PriceInGreenCrystals);
				return;
			case GUICanvasUseCrystals.UseType.ResearchTalent:
			case GUICanvasUseCrystals.UseType.HeroUnlock:
			{
				// Here pr is an amount of Magic and is converted to crystals.
				this.m_BuyResources = pr;
				this.m_PriceInGreenCrystals = CommonParameters.GetPriceForResources(this.m_BuyResources);
				string resourceLocalization = LocalizationManager.GetResourceLocalization(PriceType.Magic);
				this.m_Header.text = resourceLocalization;
				this.m_Message.text = StringBuffer.GetConcatString(new object[]
				{
					string.Format(this.m_LcBuy, resourceLocalization),
					": ",
					this.m_BuyResources,
					"?"
				});
				this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_PriceInGreenCrystals);
				return;
			}
			case GUICanvasUseCrystals.UseType.SpeedUpTalent:
				this.m_Header.text = LocalizationManager.GetLocalization("win_spdup");
				this.m_Message.text = LocalizationManager.GetLocalization("win_uc_m_st");
				this.m_PriceInGreenCrystals = pr;
				this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_PriceInGreenCrystals);
				return;
			case GUICanvasUseCrystals.UseType.SpeedUpChest:
				this.m_Header.text = LocalizationManager.GetLocalization("win_spdup");
				this.m_Message.text = LocalizationManager.GetLocalization("win_uc_ch");
				this.m_PriceInGreenCrystals = pr;
				this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_PriceInGreenCrystals);
				return;
			case GUICanvasUseCrystals.UseType.Badge:
				this.m_Header.text = LocalizationManager.GetLocalization("win_bg_h");
				this.m_Message.text = LocalizationManager.GetLocalization("win_bg_conf");
				this.m_PriceInGreenCrystals = pr;
				this.m_BtnUse.SetInfo(PriceType.Crystals, this.m_PriceInGreenCrystals);
				return;
			// Other types set no text or price and keep whatever the last setup left.
			default:
				return;
			}
		}
		private void UnderConstructChange(BuildingBase building)
		{
			// The active check ignores construction changes that arrive while the window is
			// hidden.
			if (!building.m_UnderConstruction && base.gameObject.activeSelf)
			{
				this.CloseAndOpenPrev(true);
			}
		}
		protected override void OnBtnExit()
		{
			this.CloseAndOpenPrev(true);
		}
		protected override void OnBeforeAnyCloseOrHide()
		{
			base.OnBeforeAnyCloseOrHide();
			// Removal builds a new delegate, which matches the registered one because C# delegate
			// equality compares target and method.
			if (this.m_UseType == GUICanvasUseCrystals.UseType.SpeedUp && this.m_CurrBuilding != null)
			{
				this.m_CurrBuilding.RemoveUnderConstructChangeListener(new BuildingBase.UnderConstructionChange(this.UnderConstructChange));
			}
			// Resetting to SpeedUp makes OnEnable pick the narrow width unless the next setup
			// changes the type.
			this.m_UseType = GUICanvasUseCrystals.UseType.SpeedUp;
			this.m_BuildingInfo = null;
			this.m_CurrBuilding = null;
			this.m_Product = null;
		}
	}
}
