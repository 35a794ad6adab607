/*
 * Shows one hero type in a dialog with its portrait, name, class, description, six base stats,
 * base spell and passive debuff, and lets the player unlock it at a regular or instant price.
 * GiveData must run before OnEnable, because OnEnable reads the hero and building types that
 * GiveData stores. If the landlord already owns the character, only the OK button shows and
 * abilities come from the arena player. Otherwise the prices and the building requirement are
 * filled in. A successful create-character request and the construction of the matching building
 * both update the open window.
 */
namespace FENNOVO {

	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;

	using DorsaLor.Info;

	public class GUICanvasLearnHero : GUICanvasDialogBox {

		public CommonButton m_BtnEscape;

		public Image m_IcoHero;
		public Text m_HeroName;
		public Text m_HeroClass;
		public Text m_HeroDescription;

		public CharacteristicInfo[] m_CharInfos;

		public GameObject m_GrSpell;
		public Image m_SpellIcon;
		public Text m_SpellName;
		public Text m_SpellDescription;

		public GameObject m_GrPassive;
		public Image m_PassiveIcon;
		public Text m_PassiveName;
		public Text m_PassiveDescription;

		public GameObject m_GrLabel;
		public Text m_Requirement;
		public CashButton m_BtnLearn;
		public TextButton m_BtnOk;

		public RectTransform m_RTrsGroupUnlock;
		[Header("Instant unlock")]
		public Text m_HdrInstantUnlock;
		public CashButton m_BtnInstantUnlock;

		/// <summary>
		/// Horizontal anchored position of the unlock group while the hero is locked; an owned hero
		/// moves the group to x = 0.
		/// </summary>
		private float m_GrUnlockPosX = -179.0f;

		/// <summary>
		/// Static, so every instance shares the texts Localize fills in; c_BuildAltar is expected
		/// to hold the "[b_type]" placeholder that UpdateHeroBuildingInfo replaces.
		/// </summary>
		private static string c_BuildAltar;
		private static string c_Lvl;
		private static string c_Base;
		private static string c_Passive;

		/// <summary>
		/// Both are set by GiveData; BuildingConstruct compares incoming buildings against
		/// m_HeroBldType.
		/// </summary>
		private HeroType m_HeroType;
		private BuildingType m_HeroBldType;

		public override void ScaleChange() {
			base.ScaleChange();
		}

		protected override void Awake() {
			this.m_WType = GUICanvasWindow.WindowType.LearnHero;
			base.Awake();

			// A create-character request that succeeds closes this window through
			// LearnHeroResponse.
			GUIEventManager.m_OnCreateCharClbck += LearnHeroResponse;

			// Each button is initialised before its click callback is attached.
			m_BtnLearn.Init();
			m_BtnOk.Init();
			m_BtnInstantUnlock.Init();

			m_BtnLearn.m_OnBtnClickClbck += new UnityAction<ComplexButton>(LearnHero);
			m_BtnInstantUnlock.m_OnBtnClickClbck += new UnityAction<ComplexButton>(LearnHeroInstantly);
			m_BtnOk.m_OnBtnClickClbck += new UnityAction<ComplexButton>(OkClick);

			m_BtnEscape.onClick.AddListener(OnBtnExit);

			// Lets the requirement label update while the dialog is open, once the hero's building
			// gets constructed.
			EventManager.m_ConstructionCallback += BuildingConstruct;
		}

		public override void Localize() {
			c_BuildAltar = LocalizationManager.GetLocalization("w_pa_ba");
			c_Lvl = LocalizationManager.GetLocalization("win_lvl");
			c_Base = LocalizationManager.GetLocalization("w_lh_bs");
			c_Passive = LocalizationManager.GetLocalization("w_lh_pb");
			this.m_BtnOk.SetText(LocalizationManager.GetLocalization("win_ok"));
			this.m_HdrInstantUnlock.text = LocalizationManager.GetLocalization("w_lh_iu");
		}

		public override void GiveData(object obj) {
			// Unboxing throws if obj is null or not a HeroType.
			m_HeroType = (HeroType)obj;
			m_HeroBldType = BuildingManager.GetBuildingType(m_HeroType);
		}

		protected override void OnEnable() {
			m_IcoHero.sprite = GUIPool.m_Instance.GetHeroFaceIcon(m_HeroType);
			// The " - " suffix leaves the name reading into the class text shown beside it.
			m_HeroName.text = StringBuffer.GetConcatString(LocalizationManager.GetHeroLocalization(m_HeroType), " - ");
			m_HeroClass.text = LocalizationManager.GetHeroMageLocalization(m_HeroType);
			m_HeroDescription.text = LocalizationManager.GetHeroDescriptionLocalization(m_HeroType);


			SetCharacteristics();


			GamePlayer gp = null;

			// A non-null result means the hero is already owned.
			DorsaLor.Info.CharacterInfo ci = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(m_HeroType);
			if (ci != null) {
				this.m_RTrsGroupUnlock.anchoredPosition = new Vector2(0.0f, this.m_RTrsGroupUnlock.anchoredPosition.y);
				this.m_BtnOk.Hide(false);
				this.m_BtnLearn.Hide(true);
				this.m_HdrInstantUnlock.gameObject.SetActive(false);
				this.m_BtnInstantUnlock.Hide(true);
				this.m_GrLabel.SetActive(false);

				// If no player is found, gp stays null and SetBasicAbilities falls back to the
				// static data for the hero type.
				gp = GUIManager.m_MyGameManager.m_ArenaManager.GetPlayer(ci.GetCharacterId());
			} else {
				this.m_RTrsGroupUnlock.anchoredPosition = new Vector2(this.m_GrUnlockPosX, this.m_RTrsGroupUnlock.anchoredPosition.y);
				this.m_BtnOk.Hide(true);
				this.m_BtnLearn.Hide(false);
				this.m_HdrInstantUnlock.gameObject.SetActive(true);
				this.m_BtnInstantUnlock.Hide(false);

				m_BtnLearn.SetInfo(CommonParameters.GetCharsInfo().GetPrice(m_HeroType));
				m_BtnInstantUnlock.SetInfo(CommonParameters.GetCharsInfo().GetInstantPrice(m_HeroType));

				UpdateHeroBuildingInfo();
			}

			SetBasicAbilities(gp);
		}

		/// <summary>
		/// Writes slots 0 to 5 in a fixed order, so m_CharInfos needs at least six entries or
		/// indexing throws.
		/// </summary>
		void SetCharacteristics() {

			int ind = 0;

			m_CharInfos[ind].SetInfo(CharacteristicInfo.ParamType.Hitpoints, CommonParameters.GetBaseHitpoints(m_HeroType), true);
			ind++;
			m_CharInfos[ind].SetInfo(CharacteristicInfo.ParamType.Speed, CommonParameters.GetCharSpeed(m_HeroType), true);
			ind++;
			m_CharInfos[ind].SetInfo(CharacteristicInfo.ParamType.Armor, CommonParameters.GetBaseArmor(m_HeroType), true);
			ind++;
			m_CharInfos[ind].SetInfo(CharacteristicInfo.ParamType.Resistance, CommonParameters.GetBaseResistance(m_HeroType), true);
			ind++;
			m_CharInfos[ind].SetInfo(CharacteristicInfo.ParamType.ArmorPentr, CommonParameters.GetBaseArmorPenetration(m_HeroType), true);
			ind++;
			m_CharInfos[ind].SetInfo(CharacteristicInfo.ParamType.SpellPentr, CommonParameters.GetBaseSpellPenetration(m_HeroType), true);
		}

		void SetBasicAbilities(GamePlayer player) {
			ElementBase eb = player != null ? player.GetBaseSpell() : SpellManager.GetBaseHeroSpellForUI(m_HeroType);

			m_SpellIcon.sprite = GUIPool.m_Instance.GetElemImage(eb.m_IcoType);
			m_SpellName.text = StringBuffer.GetConcatString(c_Base, ": ", LocalizationManager.GetSpellLocalization(eb.m_SpellType));
			// Spell parameters are filled using the local player, even when the spell comes from
			// another player.
			m_SpellDescription.text = eb.InsertParamsInLocalization(LocalizationManager.GetSpellDescriptionLocalization(eb.m_SpellType), GUIManager.m_MyGameManager.m_MyPlayer);


			BuffBase buff = null;
			if (player != null) {
				if (player.m_AdditionalEffects != null) {
					buff = player.m_AdditionalEffects.m_AppliedDebuff;
				}
			} else {
				buff = CommonParameters.GetDebuffForHero(m_HeroType);
			}

			if (buff != null) {
				m_GrPassive.SetActive(true);
				// The buff's runtime type name is the lookup key for both the passive name and its
				// description.
				string buffGetter = buff.GetType().ToString();
				m_PassiveIcon.sprite = GUIPool.m_Instance.GetElemImage(buff.m_IcoType);
				m_PassiveName.text = StringBuffer.GetConcatString(c_Passive, ": ", LocalizationManager.GetPassiveBuff(buffGetter));
				m_PassiveDescription.text = buff.InsertParamsInLocalization(LocalizationManager.GetPassiveBuffDescription(buffGetter), GUIManager.m_MyGameManager.m_MyPlayer);
			} else {
				// Reached when the player has no additional effects or no applied debuff, or when
				// the hero type has none.
				m_GrPassive.SetActive(false);
			}
		}

		void BuildingConstruct(BuildingBase building) {
			// Ignores events while hidden and events for other building types.
			if (this.Hidden || building.m_BuildingType != m_HeroBldType)
				return;

			DorsaLor.Info.CharacterInfo ci = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(m_HeroType);
			// Only a locked hero shows the requirement, so owned heroes need no update.
			if (ci == null) {
				UpdateHeroBuildingInfo();
			}
		}

		void UpdateHeroBuildingInfo() {
			if (GUIManager.m_MyGameManager.m_BuildingManager.DoIHaveBuildingForHero(m_HeroType)) {
				m_BtnLearn.SwitchElement(false);
				m_GrLabel.SetActive(false);
			} else {
				m_BtnLearn.SwitchElement(true);
				m_GrLabel.SetActive(true);

				// Built in steps: the template, then "[b_type]" replaced by the building name,
				// then " " plus c_Lvl and the altar level. The level is appended directly, so a
				// level of 3 ends in c_Lvl followed by "3".
				this.m_Requirement.text = GUICanvasLearnHero.c_BuildAltar;
				this.m_Requirement.text = this.m_Requirement.text.Replace("[b_type]", LocalizationManager.GetBuildingLocalization(this.m_HeroBldType));
				int lvlRequirement = BuildingManager.GetAltarLvlToCreateHero(m_HeroType);
				this.m_Requirement.text = StringBuffer.GetConcatString(this.m_Requirement.text, " ", GUICanvasLearnHero.c_Lvl, lvlRequirement.ToString());
			}
		}

		void LearnHero(ComplexButton cbtn) {
			// ButtonClick hands back an allow flag, and the unlock is attempted only when it is
			// true.
			GUIManager.m_Instance.ButtonClick((bool allow) => {
				if (allow) {
					GUIManager.m_Instance.TryUnlockHero(m_HeroType);
				}
			});
		}

		void LearnHeroInstantly(ComplexButton cbtn) {
			GUIManager.m_Instance.ButtonClick((bool allow) => {
				if (allow) {
					// Same flow as LearnHero, but passes true to TryUnlockHero for the
					// instant-unlock button.
					GUIManager.m_Instance.TryUnlockHero(m_HeroType, true);
				}
			});
		}

		void LearnHeroResponse(BaseRequest request) {
			// Any other status leaves the dialog open.
			if (request.m_Status == RequestStatus.Success) {
				CloseAndOpenPrev(true);
			}
		}

		void OkClick(ComplexButton cbtn) {
			GUIManager.m_Instance.ButtonClick((bool allow) => {
				if (allow) {
					CloseAndOpenPrev(true);
				}
			});
		}

		/// <summary>
		/// Unlike the OK button, escape closes at once without going through ButtonClick.
		/// </summary>
		protected override void OnBtnExit() {
			CloseAndOpenPrev(true);
		}

	}

}
