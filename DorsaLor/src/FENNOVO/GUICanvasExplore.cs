/*
 * Runs the in-game HUD for spells, buffs, debuffs, cast errors and gestures. Awake hooks handlers
 * onto GUIEventManager and subscribes to per-player spell and buff events: every connected avatar
 * on the player's own planet, only the local player in arena, dungeon or planet attack. The three
 * panels are shown and filled once per scene, because m_SceneReload is cleared after the first
 * fill and set again by GameDestroyed. Talent activation and a successful character switch rebuild
 * spells and buffs from scratch. Incoming events go to the spell panel, or to the buff or debuff
 * panel by type, and UpdateObject ticks each panel that allows it.
 */
namespace FENNOVO {

	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	/// <summary>
	/// GUI canvas explore.
	/// </summary>
	public class GUICanvasExplore : GUICanvasFloat {
		public UnityEngine.UI.ComplexButton m_BtnSettings;

		public PnlSpls m_PnlSpells;
		public PnlElements m_PnlBuffs;
		public PnlElements m_PnlDebuffs;

		/// <summary>
		/// Both strings are filled by Localize; SpellCastError and GestureRecongition show them as
		/// messages.
		/// </summary>
		private string m_CastFar;
		private string m_UnknownGesture;
		/// <summary>
		/// True until the first panel fill of a scene; GameDestroyed sets it back so the next scene
		/// fills again.
		/// </summary>
		private bool m_SceneReload = true;

		/// <summary>
		/// Raises the scale change event.
		/// </summary>
		public override void ScaleChange() {
			base.ScaleChange();
		}
		
		protected override void Awake()
		{
			m_WType = WindowType.Explore;
			
			base.Awake();
		
			m_BtnSettings.m_OnBtnClickClbck += Settings;

			GUIEventManager.m_OnPlayerInitClbck += PlayerInit;
			GUIEventManager.m_OnInitOtherPlayerClbck += OtherPlayerInit;
			GUIEventManager.m_OnSceneLoadPlayerInitClbck += FirstScenePlayerInit;

			GUIEventManager.m_OnSwitchCharacterClbck += CharSwitch;

			GUIEventManager.m_OnSpellCastErrorClbck += SpellCastError;

			GUIEventManager.m_OnGestureRecognitionClbck += GestureRecongition;

			GUIEventManager.m_OnSpellUseClbck += SpellUsed;
			GUIEventManager.m_OnElementCastErrorClbck += SpellNotReady;
			GUIEventManager.m_OnElemIconChangeClbck += ElemIconChange;
			GUIEventManager.m_OnElemChargeChangeClbck += SpellChargeChange;
			GUIEventManager.m_OnElemIconShowClbck += ElemIconShow;

			GUIEventManager.m_OnTalentActivateClbck += TalentActivate;

			GUIEventManager.m_OnActiveSpellAddClbck += ActiveSpellAdd;

			// In any other mode no player is subscribed here; PlayerInit and OtherPlayerInit
			// subscribe later as players appear.
			if(GUIManager.m_MyGameManager.IsOnMyPlanet()) {
				foreach(PlayersInfo pInfo in GUIManager.m_MyGameManager.m_ArenaManager.m_ConnectedPlayers) {
					SubscribeToPlayerEvents(pInfo.avatar);
				}
			} else if (GUIManager.m_MyGameManager.IsArenaOrDungeon() || GUIManager.m_MyGameManager.IsPlanetAttack()) {
				SubscribeToPlayerEvents(GUIManager.m_MyGameManager.m_MyPlayer);
			}

			// If the local player isn't created yet, PlayerInit fills the panels when it arrives.
			if(GUIManager.m_MyGameManager.m_MyPlayer != null) {
				InitElements();
			}
		}

		public override void Localize()	{
			m_UnknownGesture = LocalizationManager.GetLocalization("scm_sc_ug");
			m_CastFar = LocalizationManager.GetLocalization("scm_sc_cf");
		}

		protected override void OnEnable() {
			base.OnEnable();
			GUIManager.m_Instance.m_GUIGestures.SetParent(m_RTransform);

		}

		/// <summary>
		/// Raises the player init event.
		/// </summary>
		/// <param name="player">Player.</param>
		protected override bool PlayerInit(GamePlayer player, bool afterCreation) {
			// When the base rejects the player, nothing is subscribed and the panels stay as they
			// are.
			if(!base.PlayerInit(player, afterCreation)) {
				return false;
			}
			SubscribeToPlayerEvents(player);
			InitElements();
			return true;
		}

		private void InitElements() {
			if (m_SceneReload) {
				m_PnlSpells.Show(this);
				m_PnlBuffs.Show(this);
				m_PnlDebuffs.Show(this);
				InitSpells();
				InitBuffs();
				m_SceneReload = false;
			}
		}

		protected override bool OtherPlayerInit(GamePlayer player, bool afterCreation) {
			if (!base.OtherPlayerInit(player, afterCreation)) {
				return false;
			}
			SubscribeToPlayerEvents(player);
			return true;
		}

		private void SubscribeToPlayerEvents(GamePlayer player) {
			// A missing avatar is skipped, so the connected-player loop can pass null entries.
			if(player == null) {
				return;
			}
			player.OnActiveSpellAdd += ActiveSpellAdd;
			player.AddBuffAddListener(BuffAdd);
			player.AddBuffRemoveListener(BuffRemove);
		}

		private void TalentActivate(string charId, TalentBase talent) {
			// Events for another character, or while the planet GUI may not update, are ignored.
			if(!string.Equals(charId, GUIManager.m_MyGameManager.m_MyPlayer.m_CharacterId) || !GUIManager.CanUpdateMyPlanetGUI()) {
				return;
			}
			InitSpells();
			InitBuffs();
		}

		private void ActiveSpellAdd(string charId, ElementBase spell) {
			if(!string.Equals(charId, GUIManager.m_MyGameManager.m_MyPlayer.m_CharacterId) || !GUIManager.CanUpdateMyPlanetGUI()) {
				return;
			}
			// Spells gained at runtime are added with animation, unlike those from the initial
			// fill.
			AddSpell(spell, true);
		}

		private void InitSpells() {
			// Cleared before the empty check, so a player with no spells ends with an empty panel.
			m_PnlSpells.Clear();
			List<ElementBase> spls = GUIManager.m_MyGameManager.m_MyPlayer.GetAvailableSpells();
			if (spls == null || spls.Count == 0) {
				return;
			}
			ElementBase foodSpell = null;

			// The teleport is added ahead of the list loop.
			SpellTeleport spl = GUIManager.m_MyGameManager.m_MyPlayer.GetTeleport();
			if(spl != null) {
				AddSpell(spl);
			}

			for (int i = 0; i < spls.Count; i++) {
				// IGeneralSpell spells never appear as icons; if several are Food, the last one
				// becomes the food slot.
				if((spls[i] is IGeneralSpell)) {
					if(spls[i].m_SpellType == SpellType.Food) {
						foodSpell = spls[i];
					}
					continue;
				}
				AddSpell(spls[i]);
			}

			if(foodSpell != null) {
				m_PnlSpells.SetFood(foodSpell);
			}
		}

		/// <summary>
		/// Adds the spell.
		/// </summary>
		/// <param name="spell">Spell.</param>
		/// <param name="animate">If set to <c>true</c> animate.</param>
		private void AddSpell(ElementBase spell, bool animate = false) {
			// Spells with hidden icons and activate-type spells that are already active get no
			// icon.
			if(!spell.m_ShowIcon) {
				return;
			}
			if(spell is SpellActivateBase && (spell as SpellActivateBase).IsSpellActivated()) {
				return;
			}
			m_PnlSpells.ElemAdd(spell, animate);
		}

		/// <summary>
		/// Compared against a spell's cooldown, in the same units as c_CooldownSpell.
		/// </summary>
		private static float c_MinBorderToShowNotReady = 2f;

		/// <summary>
		/// Returns if we can to show the not ready message (depends also on spell cooldown)
		/// </summary>
		/// <returns></returns>
		/// <param name="spellCooldown"></param>
		private static bool AllowShowNotReady(float spellCooldown) {
			// Strictly greater: a cooldown of 2 gives false, 2.5 gives true.
			return spellCooldown > c_MinBorderToShowNotReady;
		}

		/// <summary>
		/// Spell cast error.
		/// </summary>
		/// <param name="spell">Spell.</param>
		private void SpellNotReady(ElementBase spell) {
			if (Hidden) {
				return;
			}
			// Short cooldowns get no message, but the panel still marks the spell as not ready.
			// Enough charges means "not ready", otherwise "not enough charges".
			if (AllowShowNotReady(spell.c_CooldownSpell)) {
				if (spell.IsEnoughCharges()) {
					GUIEventManager.OnMessageShow(LocalizationManager.GetSpellCastErrorLocalization(BaseObject.ErrorType.SpellIsNotReady), GUICanvasMessage.Kind.Normal);
				} else {
					GUIEventManager.OnMessageShow(LocalizationManager.GetSpellCastErrorLocalization(BaseObject.ErrorType.NotEnoughCharges), GUICanvasMessage.Kind.Normal);
				}
			}
			m_PnlSpells.NotReady(spell);
		}

		/// <summary>
		/// Spell icon change.
		/// </summary>
		/// <param name="elem">Element.</param>
		private void ElemIconChange(ElementBase elem) {
			// A BuffBase that is also a DebuffBase goes to the debuff panel; anything that isn't a
			// BuffBase is treated as a spell.
			if (elem is BuffBase) {
				if (elem is DebuffBase) {
					m_PnlDebuffs.ElemIconChange(elem);
				}else {
					m_PnlBuffs.ElemIconChange(elem);
				}
				return;
			}
			m_PnlSpells.ElemIconChange(elem);
		}

		private void ElemIconShow(ElementBase elem) {
			if (elem.m_ShowIcon) {
				// Icon visibility is toggled by adding the buff to, or removing it from, its
				// panel.
				BuffAdd(elem as BuffBase);
			} else {
				BuffRemove(elem as BuffBase);
			}
		}

		private void InitBuffs() {
			m_PnlBuffs.Clear();
			m_PnlDebuffs.Clear();

			// Both panels are cleared first; a null list leaves them empty.
			List<BuffBase> buffs = GUIManager.m_MyGameManager.m_MyPlayer.GetMobBuffs();
			if(buffs == null) {
				return;
			}
			foreach(BuffBase buff in buffs) {
				if(!buff.m_ShowIcon) {
					continue;
				}
				if(buff is DebuffBase) {
					m_PnlDebuffs.ElemAdd(buff);
				} else {
					m_PnlBuffs.ElemAdd(buff);
				}
			}
		}

		/// <summary>
		/// Adds the buff.
		/// </summary>
		/// <param name="buff">Buff.</param>
		private void BuffAdd(BuffBase buff) {
			// A buff with no target is treated as the local player's own.
			if(buff.m_Target != null && buff.m_Target != GUIManager.m_MyGameManager.m_MyPlayer) {
				return;
			}
			// Silence reaches the spell panel even when the buff has no icon or the canvas is
			// inactive.
			if(buff is ISilence) {
				m_PnlSpells.Silence();
			}
			if(!buff.m_ShowIcon || !this.gameObject.activeSelf) {
				return;
			}

			if(buff is DebuffBase) {
				m_PnlDebuffs.ElemAdd(buff);
			} else {
				m_PnlBuffs.ElemAdd(buff);
			}
		}

		/// <summary>
		/// Removes the buff.
		/// </summary>
		/// <param name="buff">Buff.</param>
		private void BuffRemove(BuffBase buff) {
			if(buff.m_Target != null && buff.m_Target != GUIManager.m_MyGameManager.m_MyPlayer) {
				return;
			}

			if(buff is DebuffBase) {
				m_PnlDebuffs.ElemRemove(buff);
			} else {
				m_PnlBuffs.ElemRemove(buff);
			}
		}

		/// <summary>
		/// Updates the object.
		/// </summary>
		/// <param name="time">Time.</param>
		public override void UpdateObject(float time) {
			// Each panel decides on its own whether it updates this tick.
			if (m_PnlSpells.isUpdateAllowed()) {
				m_PnlSpells.UpdateObject(time);
			}
			if (m_PnlBuffs.isUpdateAllowed()) {
				m_PnlBuffs.UpdateObject(time);
			}
			if (m_PnlDebuffs.isUpdateAllowed()) {
				m_PnlDebuffs.UpdateObject(time);
			}
		}

		/// <summary>
		/// Character switch.
		/// </summary>
		/// <param name="success"></param>
		/// <param name="afterCreate"></param>
		private void CharSwitch(bool success, bool afterCreate) {
			// A failed switch leaves the panels showing the previous character.
			if(success) {
				InitSpells();
				InitBuffs();
			}
		}

		/// <summary>
		/// Spells the charge change.
		/// </summary>
		/// <param name="spell">Spell.</param>
		private void SpellChargeChange(ElementBase spell) {
			if (Hidden) {
				return;
			}
			m_PnlSpells.SpellChargeChange(spell);
		}

		/// <summary>
		/// Spells the used.
		/// </summary>
		/// <param name="spell">Spell.</param>
		private void SpellUsed(ElementBase spell) {
			if (Hidden) {
				return;
			}
			m_PnlSpells.ElementUsed(spell);
		}

		/// <summary>
		/// Spell cast error.
		/// </summary>
		/// <param name="etype"></param>
		private void SpellCastError(BaseObject.ErrorType etype) {
			if(!this.gameObject.activeSelf) {
				return;
			}

			switch(etype) {
			// All three too-far errors share one localized message.
			case BaseObject.ErrorType.FirstPointToFar:
			case BaseObject.ErrorType.SecondPointToFar:
			case BaseObject.ErrorType.ThirdPointToFar:
				GUIEventManager.OnMessageShow(m_CastFar, GUICanvasMessage.Kind.Normal);
				break;
			default:
				GUIEventManager.OnMessageShow(LocalizationManager.GetSpellCastErrorLocalization(etype), GUICanvasMessage.Kind.Normal);
				break;
			}
		}

		private void GestureRecongition(GameGestures.GestureTouch touch) {
			if (Hidden) {
				return;
			}
			List<BuffBase> buffs = GUIManager.m_MyGameManager.m_MyPlayer.GetMobBuffs();
			// While the spray stun is active, no gesture feedback is shown, not even the
			// unknown-gesture message.
			for (int i = 0; i < buffs.Count; i++) {
				if (buffs[i].m_BuffType == BuffType.DebuffStunSpray) {
					return;
				}
			}

			// An unrecognized gesture shows a message instead of a drawn gesture.
			if(touch.type == GameGestures.GestureType.None) {
				GUIEventManager.OnMessageShow(m_UnknownGesture, GUICanvasMessage.Kind.Normal);
				return;
			}

			GUIManager.m_Instance.m_GUIGestures.ShowGesture(touch);
		}

		protected virtual void Settings(UnityEngine.UI.ComplexButton cbtn) {
			GUIManager.m_Instance.ButtonClick(
				delegate(bool allow) {
					// When the click is not allowed, the settings window is not opened.
					if(allow) {
						HideAndOpen(WindowType.Settings, true);
					}
				}, true);
		}

		protected override void OnBeforeSetInActive()
		{
			// Blocked UI elements are released only when a tutorial is attached.
			if(m_Tutorial != null) {
				m_Tutorial.m_TutUIBlocker.ReleaseAllElements(this);
			}
		}

		public override void GameDestroyed()
		{
			m_PnlSpells.ForceHide();
			m_PnlBuffs.ForceHide();
			m_PnlDebuffs.ForceHide();
			// The panels are force-hidden, and the next InitElements shows and refills them.
			m_SceneReload = true;
		}
	}
}
