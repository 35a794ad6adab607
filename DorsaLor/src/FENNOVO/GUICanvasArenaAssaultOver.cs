/*
 * Runs the end-of-arena result window. SetResults stores the outcome and fills the name, duration
 * and result labels. OnEnable hides labels and buttons and, unless a spectator is present,
 * computes the local player's rewards from their PlayersInfo and fills the loot rows, whose layout
 * depends on whether the arena tutorial is complete. The closing sequence is a chain: HideTitle
 * blurs and then reveals labels and loot, ShowLoot removes the title animations and starts
 * WaitAndShowChest, and that later runs WaitAndShowHome to show the buttons and the tutorial hint.
 * Most members read m_Results, so SetResults has to store the outcome before OnEnable for the
 * rewards to match it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DorsaLor.Info;
using UnityEngine.UI;
using DorsaLor.Scripts;

namespace FENNOVO
{
    /// <summary>
    /// Overrides the lifecycle and title/loot hooks of GUICanvasAssaultOver to add arena rewards,
    /// rating, party rows and analytics.
    /// </summary>
    public class GUICanvasArenaAssaultOver : GUICanvasAssaultOver
    {
		/// <summary>
		/// Labels
		/// </summary>
		public Text m_LblArenaResult;
		/// <summary>
		/// Its bottom padding is set by SetupLayoutForDataGroup to either m_BottomMinDisp or
		/// m_BottomMaxDisp.
		/// </summary>
		public VerticalLayoutGroup m_LGData;
		/// <summary>
		/// Container for the magic, rating, showels and random-arena rows; SetFirstRow activates it
		/// when any of those rows is active.
		/// </summary>
		public GameObject m_GrMagicPVP;
		[Header("Magic")]
        public GameObject m_GrMagic;
	    public Text m_MagicAmount;
		[Header("My PVP rating")]
	    public GameObject m_GrPVPRating;
	    public Text m_MyRating;
		[Header("My Unics for rand arena")]
	    public GameObject m_GrUnicsForRandArena;
	    public Text m_UnicsForRandArena;
		[Header("Showels")]
        public GameObject m_GrShowels;
        public Text m_ShowelsAmount;
		[Header("Hero unics")]
		public GameObject m_GrHeroUnics;
		public Text m_HdrHeroUnics;
		public Text m_HeroUnicsAmount;
        [Header("My personal EXP")]
        public Text m_MyExp;
		[Header("Party and guild")]
        public GameObject m_GrParty;
		public Text m_PartyExp;
        public GameObject m_GrPartyCoins;
		public Text m_PartyCoins;
		public Text m_Advice;
		public Text m_HdrFrndBnsAdvice;
		[Header("Btns and labels")]
		public IcoTextButton m_BtnShare;
		public IcoTextButton m_BtnStatistics;
		public CommonButton m_BtnEscape;
		public Text m_LblArenaName;
		public Text m_LblArenaDuration;
		public Text m_LblArenaDurationAmount;
		[Header("Royal hack")]
		public GameObject m_GrRoyalHack;
		public Text m_HdrRoyalScores;
		/// <summary>
		/// Outcome stored by SetResults; read by reward calculations, rating colours, party advice
		/// and the title choice.
		/// </summary>
		private ArenaResult m_Results;
        private const int m_BottomMinDisp = 20;
        private const int m_BottomMaxDisp = 50;
        /// <summary>
        /// These strings are static, so Localize fills them for every instance at once and the
        /// latest call wins.
        /// </summary>
        private static string c_Exp;
        /// <summary>
        /// Placeholders are {0} title, {1} title colour, {2} exp word, {3} amount colour, {4}
        /// signed amount, rendered as Unity rich text; for example it gives "Title:
        /// &lt;color=A&gt;Exp&lt;/color&gt; &lt;color=B&gt;+120&lt;/color&gt;".
        /// </summary>
        private static string c_ExpFormat = "{0}: <color={1}>{2}</color> <color={3}>{4}</color>";
		private static string c_JoinGuild;
		private static string c_Party;
		private static string c_PlayWGuildMates;
		private static string c_PlayWithFriendsForUnics;
		private static string c_WinWithFriendsForUnics;

		public bool m_Test;

		public bool m_InCustom;

        protected override void Awake()
        {
            m_WType = WindowType.ArenaAssaultOver;

			// Handlers are attached in Awake rather than OnEnable, so enabling the window
			// repeatedly does not add them more than once.
			m_BtnShare.m_OnBtnClickClbck += Share;
			m_BtnStatistics.m_OnBtnClickClbck += ShowStat;
			m_BtnEscape.onClick.AddListener(OnBtnExit);
			
			base.Awake();
        }

		public override void Localize()
		{
			base.Localize();
			
			// localize instance properties
			c_Exp = LocalizationManager.GetLocalization("win_exp");
			c_Party = LocalizationManager.GetLocalization("win_ao_pr");
			m_LblArenaDuration.text = LocalizationManager.GetLocalization("win_ao_dur");

			// localize buttons
			m_BtnShare.SetText(LocalizationManager.c_FbShare);
			m_BtnStatistics.SetText(LocalizationManager.GetLocalization("win_stat"));

			// localize labels
			c_PlayWGuildMates = LocalizationManager.GetLocalization("win_ao_p");
			c_JoinGuild = LocalizationManager.GetLocalization("win_ao_jg");
			c_PlayWithFriendsForUnics = LocalizationManager.GetLocalization("win_ao_fba");
			c_WinWithFriendsForUnics = LocalizationManager.GetLocalization("win_ao_wwf");
			// The header gets a trailing colon appended to the localized text.
			m_HdrHeroUnics.text = StringBuffer.GetConcatString(LocalizationManager.GetLocalization("win_ao_hu"), ":");
			m_HdrRoyalScores.text = LocalizationManager.GetLocalization("win_ao_srh");
		}

        protected override void OnEnable()
        {
            base.OnEnable();

			// Keeps GuideTutorial from showing its hint until WaitAndShowHome clears this flag.
			m_WaitForInput = true;
            // The result labels stay hidden until the blur callback in HideTitle reveals them.
            HideArenaLabels(true);

			// The loot group is shown again only in WaitAndShowHome, and only for non-spectators.
			m_GrLoot.SetActive(false);
            m_BtnShare.Hide(true);
			m_BtnStatistics.Hide(true);
			m_BtnEscape.Hide(true);

			// The royal hack group depends only on arena mode, so spectators see it too.
			SwitchRoyalHack();

			// it is the spectator's win scene
			if (GUIManager.m_MyGameManager.m_Spectator != null)
				return;

			// Reached only without a spectator, so spectators get no reward calculation or
			// analytics event.
			InitScoreGroup();
        }

		private void SwitchRoyalHack() {
			ArenaMode curmode = GUIManager.m_MyGameManager.m_ArenaManager.m_ArenaMode;
			bool showroyalhack = curmode == ArenaMode.BattleRoyale;
			m_GrRoyalHack.SetActive(showroyalhack);
		}

        private void InitScoreGroup()
        {
	        // This one flag chooses both the bottom padding and whether rewards other than medals
	        // are computed.
	        bool isComplete = GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.IsArenaTutorialComplete();
			SetupLayoutForDataGroup(isComplete);

			GetLootDataAndFillGroup(isComplete);
        }

		private void HideArenaLabels(bool hide) {
			m_LblArenaResult.gameObject.SetActive(!hide);
			m_LblArenaName.gameObject.SetActive(!hide);
			m_LblArenaDuration.gameObject.SetActive(!hide);
			m_LblArenaDurationAmount.gameObject.SetActive(!hide);
		}

        private void SetupLayoutForDataGroup(bool tutComplete)
        {
            // Padding is 50 when the tutorial is complete or the shared session reports a login,
            // and 20 only for a player who is still in the tutorial and not logged in.
            int bottom = 0;
            if (tutComplete == false)
            {
                if (IxvotraFB.GetSharedFB().IsLoggedIn())
                {
                    // seems, that user can share
                    bottom = m_BottomMaxDisp;
                }
                else
                {
                    bottom = m_BottomMinDisp;
                }
                
            }
            else
            {
                bottom = m_BottomMaxDisp;
            }
           
            m_LGData.padding.bottom = bottom;
        }

        private void GetLootDataAndFillGroup(bool tutComplete)
        {

	        // The local player's entry is found by PlayerId among the connected players.
	        PlayersInfo myPInf = GetMyPlayersInfo();
			bool haveGuild = myPInf.m_PlayerInfo.Guild != null;
			bool israndomarena = myPInf.m_IsRandom;
	        CommonParameters.ScrollsInfo scrollsfoForReward = CommonParameters.GetScrollsInfo();
			int guildandpartycount = GUIManager.m_MyGameManager.m_ArenaManager.GetGuildAndPartyMatesCount(myPInf);

			int guildcount = 0;
			int magic = 0;
			int randarenaunics = 0;
			int showels = 0;
	        int heroUnics = 0;
			int arenaresexp = 0;
			int totalexp = 0;
			int partyexp = 0;
			int partycoins = 0;
			// Medals are computed even before the tutorial is complete, so the rating row is
			// filled in both cases.
			int medals = CalcMedals(myPInf);

			// Before tutorial completion every other reward stays zero, which makes their rows
			// hide themselves in SetLootPanel.
			if (tutComplete)
			{
				magic = CalcMagic(myPInf, scrollsfoForReward, israndomarena);
				randarenaunics = CalcRandArenaCoins(israndomarena);
	            showels = CalcShowels(myPInf);
	            heroUnics = CalcHeroCoins(myPInf);
				CalcArenaResultExp(myPInf, haveGuild, out arenaresexp, out totalexp, out partyexp);
				partycoins = CalcPartyCoins(myPInf, scrollsfoForReward);
				guildcount = GUIManager.m_MyGameManager.m_ArenaManager.GetGuildMembersCount(myPInf);
			}

	        SetLootPanel(showels, magic, randarenaunics, medals, heroUnics, arenaresexp, partyexp, partycoins, haveGuild, guildcount, guildandpartycount, tutComplete);
	        // Analytics receives the party coins as its coin amount and the personal (base) exp as
	        // its exp amount.
	        SendAnalytics(myPInf, partycoins, magic, arenaresexp);
        }

		private void SetLootPanel(int showels, int magic, int randCoins, int medals, int heroCoins, int arenaResExp, int partyExp, int partyCoins, bool haveGuild, int guildMemsCount, int guildandpartycount, bool tutComplete) {
			SetFirstRow(showels, magic, randCoins, medals);
			SetHeroCoins(heroCoins);
			SetArenaExp(arenaResExp);
			SetPartyRow(partyExp, partyCoins, haveGuild, guildMemsCount, guildandpartycount, tutComplete);
		}

		private void SetHeroCoins(int heroCoins) {
			// A zero or negative amount hides the hero row rather than showing "0".
			if (heroCoins > 0) {
				m_GrHeroUnics.SetActive(true);
				m_HeroUnicsAmount.text = heroCoins.ToString();
			} else
				m_GrHeroUnics.SetActive(false);
        }

		private void SetArenaExp(int arenaResExp) {
			if (arenaResExp > 0) {
                m_MyExp.gameObject.SetActive(true);
                // The title is the localized result name, so a win reads like "<result>: Exp +N"
                // with the two colours applied.
                string title = LocalizationManager.GetArenaResultLocalization(m_Results);
                string titlecolor = GUIColors.EXP_HDR_HEX;
                string expcolor = GUIColors.EXP_AMOUNT_HEX;
				m_MyExp.text = String.Format(c_ExpFormat, title, titlecolor, c_Exp, expcolor, StringBuffer.GetConcatString("+", arenaResExp));
            } else
				m_MyExp.gameObject.SetActive(false);
		}

		private void SetFirstRow(int showels, int magic, int randCoins, int medals) {
			// show or hide magic
			if (magic > 0) {
				m_GrMagic.SetActive(true);
				m_MagicAmount.text = magic.ToString();
			} else
				m_GrMagic.SetActive(false);

			// show or hide rand arena unics
			if (randCoins > 0) {
				m_GrUnicsForRandArena.SetActive(true);
				m_UnicsForRandArena.text = StringBuffer.GetConcatString("+", randCoins.ToString());
			} else
				m_GrUnicsForRandArena.SetActive(false);

			// show or hide showels
			if (showels > 0) {
				m_GrShowels.SetActive(true);
				m_ShowelsAmount.text = StringBuffer.GetConcatString("+", showels.ToString());
			} else
				m_GrShowels.SetActive(false);

			// show always
			m_GrPVPRating.SetActive(true);

			// Wins show "+N" in green, a loss shows the medal value as given in red, and a draw
			// shows "0" in the default colour.
			switch (m_Results) {
			case ArenaResult.Won:
			case ArenaResult.FlawlessVictory:
				SetRating(StringBuffer.GetConcatString("+", medals.ToString()), GUIColors.GREEN_COLOR);
				break;
			case ArenaResult.Lost:
				SetRating(medals.ToString(), GUIColors.RED_COLOR);
				break;
			case ArenaResult.Draw:
				SetRating("0", GUIColors.DEFAULT);
				break;
			}


			bool setupgroup = m_GrMagic.activeSelf || m_GrPVPRating.activeSelf || m_GrShowels.activeSelf || m_GrUnicsForRandArena.activeSelf;
			m_GrMagicPVP.SetActive(setupgroup);
		}

		/// <summary>
		/// With the tutorial complete, each of the two advice labels either shows a hint or gives
		/// way to a reward line; before that, the whole party area is hidden.
		/// </summary>
		private void SetPartyRow(int partyExp, int partyCoins, bool haveGuild, int guildMemsCount, int guildandpartycount, bool tutComplete) {
			if (tutComplete) {
				// set advice
				if (haveGuild) {
					// A guild member count of one or less means the player had no guild mates in
					// the match, so the hint replaces the party exp line.
					if (guildMemsCount <= 1) {
						m_PartyExp.gameObject.SetActive(false);
						m_Advice.gameObject.SetActive(true);
						m_Advice.text = c_PlayWGuildMates;
					} else {
		                string titlecolor = GUIColors.EXP_HDR_HEX;
		                string expcolor = GUIColors.EXP_AMOUNT_HEX;
						m_PartyExp.gameObject.SetActive(true);
						m_PartyExp.text = String.Format(c_ExpFormat, c_Party, titlecolor, c_Exp, expcolor, StringBuffer.GetConcatString("+", partyExp));
						m_Advice.gameObject.SetActive(false);
					}
				} else {
					m_PartyExp.gameObject.SetActive(false);
					m_Advice.gameObject.SetActive(true);
					m_Advice.text = c_JoinGuild;
				}

				// Party coins are shown only when mates were present and the result is Won or
				// FlawlessVictory; otherwise the advice says to win or to play with friends.
				if (guildandpartycount > 0) {
					if (m_Results != ArenaResult.Won && m_Results != ArenaResult.FlawlessVictory) {
						m_GrPartyCoins.SetActive(false);
						m_HdrFrndBnsAdvice.gameObject.SetActive(true);
						m_HdrFrndBnsAdvice.text = c_WinWithFriendsForUnics;
					} else {
						m_GrPartyCoins.SetActive(true);
						m_PartyCoins.text = StringBuffer.GetConcatString("+", partyCoins.ToString());
						m_HdrFrndBnsAdvice.gameObject.SetActive(false);
					}
				} else {
					m_GrPartyCoins.SetActive(false);
					m_HdrFrndBnsAdvice.gameObject.SetActive(true);
					m_HdrFrndBnsAdvice.text = c_PlayWithFriendsForUnics;
				}

				// The party group is hidden when neither exp nor coins are visible; the advice
				// labels are toggled separately above and stay as set.
				if (!m_PartyExp.gameObject.activeSelf && !m_GrPartyCoins.gameObject.activeSelf) {
					m_GrParty.SetActive(false);
				} else
					m_GrParty.SetActive(true);
			} else {
				// Before tutorial completion, the party group and both advice labels are hidden.
				m_GrParty.SetActive(false);
				m_Advice.gameObject.SetActive(false);
				m_HdrFrndBnsAdvice.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Magic is earned only in a random arena with league info: it is a weighted sum of damage,
		/// heal and kills using the league's coefficients, truncated by the int cast. For example,
		/// coefficients 0.1, 0.2 and 5 with 1000 damage, 200 heal and 3 kills give 100 + 40 + 15 =
		/// 155.
		/// </summary>
		private int CalcMagic(PlayersInfo psInfo, CommonParameters.ScrollsInfo scInfo, bool isRandomArena) {
			if (isRandomArena) {
                PlayerLeagueInfo leagueInfo = psInfo.m_PlayerInfo.GetLeagueInfo();
				if (leagueInfo != null) {
					CommonParameters.MagicForBattleInfo mbi = scInfo.GetMagicFroBattlesInfo().GetRewardForBattleInfo(leagueInfo.GetLeague());
					return (int)(mbi.GetCoefForDamage() * psInfo.m_DamagePlayers + mbi.GetCoefForHeal() * psInfo.m_HealPlayers + mbi.GetCoefForKills() * psInfo.m_KillsCount);
				}
			}
			return 0;
		}

		private int CalcRandArenaCoins(bool isRandomArena) {
			// The bonus is a fixed value from the arena parameters, paid only for a Won or
			// FlawlessVictory result in a random arena.
			if (isRandomArena && (m_Results == ArenaResult.FlawlessVictory || m_Results == ArenaResult.Won)) {
				return CommonParameters.GetArenaInfo().GetBonusUnicoinsForRandomArena();
			}
			return 0;
		}

		private int CalcShowels(PlayersInfo psInfo) {
			// Only wins yield showels; the amount is whatever ArenaManager.GiveEnergyForArena
			// returns for this player.
			if (m_Results == ArenaResult.FlawlessVictory || m_Results == ArenaResult.Won) {
				return ArenaManager.GiveEnergyForArena(psInfo.m_PlayerInfo);
			}
			return 0;
		}

		private int CalcMedals(PlayersInfo psInfo) {
			int medals = 0;
			PlayerLeagueInfo leagueInfo = psInfo.m_PlayerInfo.GetLeagueInfo();
			bool iscustom = psInfo.m_PlayerInfo.GetPartyInfo().IsInCustomMatch();
			// Medals stay zero in custom matches, without league info, when the player is not in a
			// league, and on a draw.
			if (!iscustom && leagueInfo != null && leagueInfo.IsInLeague())
            {
				switch (m_Results)
				{
					case ArenaResult.Won:
					case ArenaResult.FlawlessVictory:
						medals = CommonParameters.GetLeaguesInfo().GetInfo(leagueInfo.GetLeague()).GetMarksForWinCount();

						break;

					case ArenaResult.Lost:
						medals = CommonParameters.GetLeaguesInfo().GetInfo(leagueInfo.GetLeague()).GetMarksForLoseCount();
						break;

					case ArenaResult.Draw:
						medals = 0;

						break;
				}
            }
			return medals;
		}

		private int CalcHeroCoins(PlayersInfo psInfo) {
	        // получение главных медалек за победу для класса
			if (m_Results == ArenaResult.Won || m_Results == ArenaResult.FlawlessVictory) {
				if (psInfo.m_PlayerInfo.BonusesInfo.GetDailyBonusesInfo().GetFirstHeroesWinBonusInfo().CanGetBonusToday(psInfo.avatar.m_HeroType))
					return CommonParameters.GetBonusesInfo().GetDailyBonusesInfo().GetFirstHerosWinBonusInfo().GetReward().m_Value;
			}
			return 0;
		}

        private void CalcArenaResultExp(PlayersInfo psInfo, bool haveGuild, out int baseExp, out int totalExp, out int partyExp) {
			baseExp = 0;
			totalExp = 0;
			partyExp = 0;
			// Exp is earned only with a guild. The total comes from the guild for this result and
			// member count, and the base part is derived from that total. The party share is the
			// remainder only with more than one member; for example, a total of 150 with a base of
			// 100 and 3 members gives 50 party exp.
			if (haveGuild) {
				int guildMemsCount = GUIManager.m_MyGameManager.m_ArenaManager.GetGuildMembersCount(psInfo);
				totalExp = psInfo.m_PlayerInfo.Guild.GetExpForArena(m_Results, guildMemsCount);
				baseExp = psInfo.m_PlayerInfo.Guild.GetBaseExpPartForArena(totalExp, guildMemsCount);
				if (guildMemsCount > 1)
					partyExp = totalExp - baseExp;
			}
        }

		private int CalcPartyCoins(PlayersInfo psInfo, CommonParameters.ScrollsInfo scInfo) {
            // Coins come from the party coin table, looked up by the combined count of guild and
            // party mates.
            int guildandpartycount = GUIManager.m_MyGameManager.m_ArenaManager.GetGuildAndPartyMatesCount(psInfo);
            return scInfo.GetCoinsDropInfo().GetPartyInfo().GetCoinsForParty(guildandpartycount);
        }

		private PlayersInfo GetMyPlayersInfo() {
			List<PlayersInfo> connplrs = GUIManager.m_MyGameManager.m_ArenaManager.m_ConnectedPlayers;
			for (int i = 0; i < connplrs.Count; i++) {
				// Entries without a PlayerId are skipped; if no entry matches the local PlayerId,
				// the method returns null.
				if (String.IsNullOrEmpty(connplrs[i].m_PlayerInfo.PlayerId))
					continue;
				if (String.Equals(connplrs[i].m_PlayerInfo.PlayerId, GUIManager.m_MyGameManager.m_LandLord.PlayerId)) {
					return connplrs[i];
				}
			}
			return null;
		}

        private void SendAnalytics(PlayersInfo plInfo, int coins, int magic, int totalExp)
        {
			PlayerInfo plrInfo = plInfo.avatar.GetPlayerInfo();

			GameManager gm = GameManager.GetGameManager();
			ArenaManager am = gm.m_ArenaManager;
            PlayerLeagueInfo totalleagueInfo = GUIManager.m_MyGameManager.m_LandLord.GetLeagueInfo();
			// Nothing is sent unless the local player is in a league.
			if (totalleagueInfo != null && totalleagueInfo.IsInLeague())
            {
                Price priceForResult = new Price(PriceType.None, 0);
				bool iscustom = plrInfo.GetPartyInfo().IsInCustomMatch();
				// Custom match metadata is read only for custom matches; it supplies the reward
				// price for the result.
				CustomMatchMeta cmm = iscustom ? plrInfo.GetPartyInfo().GetCustomMatchMeta() : null;
				int medals = 0;
				// The result here comes from the arena manager rather than from m_Results.
				switch (am.GetArenaResult())
				{
					case ArenaResult.Draw:
						if (cmm != null)
							priceForResult = cmm.GetRewardForDraw();
						medals = 0;

						break;

					case ArenaResult.Won:
					case ArenaResult.FlawlessVictory:
						if (cmm != null)
							priceForResult = cmm.GetRewardForWin();
						medals = CommonParameters.GetLeaguesInfo().GetInfo(totalleagueInfo.GetLeague()).GetMarksForWinCount();
						break;

					case ArenaResult.Lost:
						if (cmm != null)
							priceForResult = cmm.GetRewardForLose();
						medals = CommonParameters.GetLeaguesInfo().GetInfo(totalleagueInfo.GetLeague()).GetMarksForLoseCount();
						break;
				}

				// A custom match overrides the league medals with zero after the switch has run.
				if (iscustom)
					medals = 0;

				GamePlayer avatar = plInfo.avatar;
                // mobTag minus one is used as this player's index into m_TeamsInfo, and 1 minus it
                // as the opponent's. For example, a value of 2 gives own team 1 and opponent 0, so
                // two teams at indices 0 and 1 are assumed.
                int pcount = (int)avatar.mobTag - 1;

				// Battle royale sends a shorter event. The regular event also reports the balances
				// after this match as current Magic and Unics plus the rewards computed here.
				if (am.IsBattleRoyale()) {
					AnalyticsEvents.BattleRoyaleComplete(am.GetArenaDuration(), avatar.m_HeroType,
						am.GetArenaResult(), plInfo.m_KillsCount, plInfo.m_DeathsCount, plInfo.m_DeathNumber);
				} else
					AnalyticsEvents.ArenaComplete(
						gm.GetLevelName(),
						gm.m_ArenaManager.GetArenaDuration(),
						(int)plrInfo.GetPvpRating().m_R,
						avatar.m_HeroType,
						(int)am.m_TeamsInfo[pcount].m_Scores,
						(int)am.m_TeamsInfo[1 - pcount].m_Scores,
						am.GetArenaResult(),
						plInfo.m_KillsCount,
						plInfo.m_DeathsCount,
						plInfo.m_DamagePlayers,
						plInfo.m_DamageBuildings,
						plInfo.m_DamageMobs,
						plInfo.m_HealPlayers,
						GUIManager.m_Instance.GetHintClickCount(),
						GUIManager.m_Instance.GetFoodClickCount(),
						avatar.GetAvailableSpells(),
						UnnyNet.m_LastAverageLatency,
						plrInfo.PlayerStatistics.GetTotalFinishedArenaGames(),
						BaseNetwork.m_Instance.GetLastDisconnects(),
						avatar.m_SpeedHacksCount,
						avatar.m_WallBreaksCount,
						avatar.m_MinSpeedHack,
						avatar.m_MaxSpeedHack,
						priceForResult,
						magic,
						coins,
						totalExp,
						medals,
						plrInfo.Magic + magic,
						plrInfo.Unics + coins);

				// A total of exactly one arena game also reports tutorial completion, flagged true
				// for Won or FlawlessVictory.
				if (avatar.GetPlayerInfo().PlayerStatistics.GetTotalArenaGames() == 1)
					AnalyticsEvents.TutorialComplete(am.GetArenaResult() == ArenaResult.Won || am.GetArenaResult() == ArenaResult.FlawlessVictory);
            }
        }

        private void SetRating(string value, Color c)
        {
	        m_MyRating.text = value;
			m_MyRating.color = c;
        }

		private void Share(ComplexButton cbtn)
		{
			// ButtonClick decides whether the action may run; the screenshot is posted only when
			// it passes true.
			GUIManager.m_Instance.ButtonClick((bool allow) =>
			{
				if (allow)
					GUIManager.m_Instance.PostScreenShotOnFacebook();
			}, true);
		}

		private void ShowStat(ComplexButton cbtn)
		{
			GUIManager.m_Instance.ButtonClick((bool allow) =>
			{
				// The statistics window opens only when ButtonClick allows it.
				if (allow)
					GUIManager.m_Instance.OpenWindow(WindowType.Statistics, true);
			}, true);
		}

		protected override IEnumerator WaitAndShowTitle() {
			// Escape is hidden again while the title plays, before the base routine runs.
			m_BtnEscape.Hide(true);
			yield return base.WaitAndShowTitle();
		}

		/// <summary>
		/// FlawlessVictory uses the Victory prefab as the animated title and the FlawlessVictory
		/// name for the label; unknown results fall back to Draw. The label prefab name is the enum
		/// name, an underscore and the short language code, for example "Defeat_DE". If no such
		/// prefab exists, the "_EN" variant is used instead.
		/// </summary>
		protected override AutoRemovableAnimation ShowAnimation()
		{
			PrefabPlayerClient titletype = PrefabPlayerClient.Victory;
			m_Title = null;

			switch (m_Results)
			{
				case ArenaResult.Won:
					titletype = PrefabPlayerClient.Victory;
					break;

				case ArenaResult.FlawlessVictory:
					// m_Title is set only here, so the null check below loads the title prefab for
					// every other result.
					m_Title = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.Victory, true);
					titletype = PrefabPlayerClient.FlawlessVictory;
					break;

				case ArenaResult.Lost:
					titletype = PrefabPlayerClient.Defeat;
					break;

				case ArenaResult.Draw:
					titletype = PrefabPlayerClient.Draw;
					break;

				default:
					titletype = PrefabPlayerClient.Draw;
					break;
			}

			string tnstr = StringBuffer.GetStringFromEnum(titletype);
			string labelname = StringBuffer.GetConcatString(tnstr, "_", PlayerPrefsHelper.GetLanguageShort());
			if (m_Title == null)
				m_Title = PrefabManager.GetClientOnlyPrefab(titletype, true);
			m_TitleLabel = PrefabManager.GetClientOnlyPrefab(labelname);
			if (m_TitleLabel == null)
				m_TitleLabel = PrefabManager.GetClientOnlyPrefab(StringBuffer.GetConcatString(tnstr, "_", "EN"));
			// The returned animation comes from the title object; the label is shown separately
			// through m_TitleLabel.
			return m_Title.GetComponent<AutoRemovableAnimation>();
		}

		public void SetResults(ArenaResult results, string name, int duration) {
			m_Results = results;
			// Only Won sets m_isVictory; FlawlessVictory leaves it false, although it counts as a
			// win everywhere else here.
			m_isVictory = m_Results == ArenaResult.Won;
			m_LblArenaName.text = LocalizationManager.GetArenaLocalization(name);
			m_LblArenaDurationAmount.text = LocalizationManager.GetTimeLocalization(duration);
			// Shows the localized result in upper case.
			m_LblArenaResult.text = LocalizationManager.GetArenaResultLocalization(m_Results).ToUpper();

			switch (results)
			{
				case ArenaResult.Won:
				case ArenaResult.FlawlessVictory:
					m_LblArenaResult.color = GUIColors.VICTORY;

					break;

				case ArenaResult.Draw:
					m_LblArenaResult.color = GUIColors.DRAW;

					break;

				case ArenaResult.Lost:
					m_LblArenaResult.color = GUIColors.DEFEAT;

					break;

				// Results outside the known values get the victory colour.
				default:
					m_LblArenaResult.color = GUIColors.VICTORY;

					break;

			}
		}

		protected override IEnumerator GoHome()
		{
			// The over scene stops first; navigation waits c_HideTime. If the manager neither asks
			// to leave nor reports game over, nothing happens after the wait.
			GameOverCamera.StopOverScene();
            yield return new WaitForSeconds(c_HideTime);
            // Leave instead of return
            if (GUIManager.m_MyGameManager.m_ArenaManager.DoINeedToLeaveInsteadOfReturn())
            {
                GUIManager.m_Instance.GoToPlanet();
            }
            else if (GUIManager.m_MyGameManager.m_ArenaManager.m_GameOver)
            {
                GameManager.SReturnToPlanet();
            }
		}

		protected override void HideTitle() {
			// Runs after the blur finishes: it reveals the labels, starts the loot sequence,
			// prepares the over scene for this result and then turns the blur off.
			UnityAction ultracloseaction = delegate {
                HideArenaLabels(false);
                ShowLoot();
                GameOverCamera.PrepareOverScene(m_Results);
                GUIManager.m_Instance.m_WinWait.SwitchBlur(false, null);
            };
			GUIManager.m_Instance.m_WinWait.SwitchBlur(true, ultracloseaction);
		}

		/// <summary>
		/// Clears the title state, closes the window animation and starts the delayed chest and
		/// home sequence. Both title animations are removed and their references dropped;
		/// ShowAnimation creates new ones each time.
		/// </summary>
		protected override void ShowLoot()
		{
			m_IsTitle = false;
			m_GUIAnimation.Init(GUIAnimation.AnimationType.Close);
			StartCoroutine(WaitAndShowChest(null));
			AutoRemovableAnimation anim = m_Title.GetComponentInChildren<AutoRemovableAnimation>();
			anim.RemoveWithAnimation();
			m_Title = null;
			anim = m_TitleLabel.GetComponentInChildren<AutoRemovableAnimation>();
			anim.RemoveWithAnimation();
			m_TitleLabel = null;
		}

		private IEnumerator WaitAndShowChest(PlayerChestsInfo chestInfo)
		{
			// After a fixed three-second pause the background is turned off and the home step runs
			// with no further delay.
			yield return new WaitForSeconds(3f);
			m_BackgroundImage.enabled = false;

			StartCoroutine(WaitAndShowHome(0f, true));
		}

		protected override IEnumerator WaitAndShowHome(float time, bool open)
		{
			yield return new WaitForSeconds(time);
			m_WaitForInput = false;
            m_BtnEscape.Hide(false);
            // Share is shown only when the shared session reports a login.
            m_BtnShare.Hide(IxvotraFB.GetSharedFB().IsLoggedIn() == false);
			// Spectators always get statistics and no loot group; players get the loot group, with
			// statistics only once the arena tutorial is complete.
			if (GUIManager.m_MyGameManager.m_Spectator != null)
				m_BtnStatistics.Hide(false);
			else {
		        m_GrLoot.SetActive(true);
		        m_BtnStatistics.Hide(GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.IsArenaTutorialComplete() == false);
			}

			if (open)
				m_GUIAnimation.Init(GUIAnimation.AnimationType.Open);
			
			// m_WaitForInput was cleared above, so the tutorial check can go on past its early
			// return.
			GuideTutorial();
		}

	    protected override void GuideTutorial()
	    {
	        base.GuideTutorial();
	        // Returns while the window is still waiting for input, so the hint appears only after
	        // WaitAndShowHome.
	        if (m_WaitForInput)
	            return;
	        
	        // A missing landlord or missing statistics counts as a completed tutorial, so no hint
	        // is shown.
	        bool istutorialcomplete = true;
	        if (GUIManager.m_MyGameManager.m_LandLord != null && GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics != null)
	            istutorialcomplete = GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.IsArenaTutorialComplete();
	        
	        if (istutorialcomplete == false)
	        {
	            // Closing the talk stops both the focus overlay and the talk.
	            UnityAction finishaction = delegate
	            {
	                m_Tutorial.m_Focus.Stop();
	                m_Tutorial.m_Talk.Stop();
	            };
	            string replic = LocalizationManager.GetLocalization("tut_after_arena");
	            m_Tutorial.m_Focus.StartZeroFocus(true, true);
	            m_Tutorial.m_Talk.Show(PrefabPlanetCharacters.Gladiator, replic, finishaction, this, false, true, true);
	        }

	    }

		protected override void OnDisable()
		{
			base.OnDisable();
			// Stops the coroutines this component started, such as the pending chest and home
			// steps, so they do not run on a hidden window.
			StopAllCoroutines();
		}
    }
}
