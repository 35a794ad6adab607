/*
 * A pop-up bubble of per-player action buttons (friend, party, guild, moderation, copy) built once
 * and then filtered each time it is shown. Awake creates one ActionButton for each BubbleAction
 * and groups the same instances into three views: Everywhere, Chat and Ban. ShowActions (or
 * ShowActionsForChat, which first stores the chat message context) hides every button. It then
 * unhides the ones whose conditions hold for the clicked player relative to the local player, and
 * anchors the bubble next to a RectTransform. Clicks go to DoAction, which either sends a request
 * directly or opens a confirmation window whose callback sends it and hides the bubble. The
 * player, guild and message fields stored while showing are the state those later clicks and
 * callbacks read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSONExt;
using UnityEngine.UI;
using DorsaLor.Guild;
using DorsaLor.Network.Chat;
using ChatRoom = DorsaLor.Network.Chat.ChatRoom;
using DorsaLor.Info;
#pragma warning disable 612,618
namespace FENNOVO
{
	/// <summary>
	/// m_Content, m_Header, m_Parent, m_RTransform, m_RtrsToAttach, Hide and BackTouchClbck are
	/// used here but declared in the PnlBubble base.
	/// </summary>
	public class PnlActions : PnlBubble
	{
		#region UI Vars
		//Experience panel
		public GameObject m_GrExperience;

		/// <summary>
		/// Experience texts are written only by SwitchExp, and the group is visible only when
		/// SwitchExp finds the player in the local guild.
		/// </summary>
		public Text m_HdrExp;
		public Text m_HdrToday;
		public Text m_HdrWeekly;

		/// <summary>
		/// Holds "earned/max" for today, and Weekly holds the week's total.
		/// </summary>
		public Text m_Today;
		public Text m_Weekly;

		//KDA Panel
		[Header("Kda Panel")]
		public RectTransform m_KdaPanel;
		public Text m_KillsText;
		public Text m_KillsCount;
		public Text m_DeathsText;
		public Text m_DeathsCount;
		public Text m_SupportText;
		public Text m_SupportCount;

		[Header("WinLose Panel")]
		public RectTransform m_WinLosePanel;
		public Text m_WinText;
		public Text m_WinCount;
		public Text m_LoseText;
		public Text m_LoseCount;

		//Data for special actions
		private IChat m_Chat;
		/// <summary>
		/// Chat type, mates flag and message are set only by ShowActionsForChat, so a plain
		/// ShowActions call keeps whatever that call last stored.
		/// </summary>
		private ChatRoom.ChatType m_ChatType;
		private bool m_ShowForMates;
		private RegularChatMessage m_CurrMessage;
		#endregion

		/// <summary>
		/// Member order is the index used to instantiate buttons, so every member placed before
		/// Count automatically gets its own button and an entry in the views.
		/// </summary>
		public enum BubbleAction
		{
			Friend,
			InviteParty,
			InviteToGuild,
			JoinGuild,
			CheckGuildInfo,
			RemoveFriend,
			KickFromGuild,
			DeleteGuild,
			LeaveGuild,
			ReportPlayer,
			MutePlayer,
			BanPlayer,
			LeaveParty,
			KickParty,
			SwapTeam,
			CopyMessage,
			Ban5Min,
			BanHour,
			BanDay,
			BanWeek,
			/// <summary>
			/// Count is the loop bound rather than an action: with 20 actions before it, loops run
			/// i from 0 to 19 and no button is made for Count.
			/// </summary>
			Count
		}

		/// <summary>
		/// Selects which view dictionary of m_Actions ShowActions filters.
		/// </summary>
		public enum BubbleType
		{
			Everywhere,
			Chat,
			Ban
		}

		/// <summary>
		/// Owns the single button instance for each action, and the other dictionaries only point
		/// at these.
		/// </summary>
		private Dictionary<BubbleAction, ActionButton> m_AllActions;
		/// <summary>
		/// All three views share the ActionButton objects in m_AllActions, so showing or hiding
		/// through one view changes the same button seen through another.
		/// </summary>
		private Dictionary<BubbleType, Dictionary<BubbleAction, ActionButton>> m_Actions;
		/// <summary>
		/// Static, so the prefab reference is shared by every instance and reloaded on each Awake.
		/// </summary>
		private static GameObject m_PrfBtnAction;

		private string m_GuildId;
		private DorsaLor.Guild.GuildApi.GuildType m_GuildType;
		private string m_PlayerId;

		/// <summary>
		/// Ban lengths in seconds: 300 = 5×60, 3600 = 60×60, 86400 = 24×3600, 604800 = 7×86400;
		/// GetBanTime maps the Ban actions to these.
		/// </summary>
		private const int c_Ban5Min = 300;
		private const int c_BanHour = 3600;
		private const int c_BanDay = 86400;
		private const int c_BanWeek = 604800;

		/// <summary>
		/// Chooses which side of the anchor the bubble opens on and is read by SetPosition.
		/// </summary>
		private bool m_Right = true;

		/// <summary>
		/// Order matters: dictionaries and prefab must exist before PrepareActions instantiates,
		/// and PrepareTypeActions reads m_AllActions, so it must come after it.
		/// </summary>
		protected override void Awake()
		{
			m_AllActions = new Dictionary<BubbleAction, ActionButton>();
			m_Actions = new Dictionary<BubbleType, Dictionary<BubbleAction, ActionButton>>();
			m_PrfBtnAction = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.BtnAction) as GameObject;

			PrepareActions();
			PrepareTypeActions();

			// Experience group starts hidden and is shown only by SwitchExp with showExp true.
			m_GrExperience.SetActive(false);

			base.Awake();
		}

		/// <summary>
		/// Headers get a trailing colon appended to the localized label; each button then localizes
		/// its own label.
		/// </summary>
		public override void Localize()
		{
			// ExperiencePana
			m_HdrExp.text = LocalizationManager.GetLocalization("win_gb_ee");
			m_HdrToday.text = LocalizationManager.GetLocalization("win_tday");
			m_HdrWeekly.text = LocalizationManager.GetLocalization("win_twek");

			// KDA
			m_WinText.text = string.Concat(LocalizationManager.GetLocalization("mr_Won"), ":");
			m_KillsText.text = string.Concat(LocalizationManager.GetLocalization("win_st_ks"), ":");
			m_DeathsText.text = string.Concat(LocalizationManager.GetLocalization("win_st_ds"), ":");
			m_LoseText.text = string.Concat(LocalizationManager.GetLocalization("mr_Lost"), ":");
			m_SupportText.text = string.Concat(LocalizationManager.GetLocalization("win_st_sp"), ":");

			// Actions
			foreach (var item in m_AllActions)
			{
				item.Value.Localize();
			}
		}

		/// <summary>
		/// Instantiates one button under m_Content for each action, hands it its action value and
		/// routes its click to DoAction. Add would throw on a repeated key, which the fresh
		/// dictionary in Awake prevents.
		/// </summary>
		private void PrepareActions()
		{
			GameObject go = null;
			ActionButton ab = null;
			for (int i = 0; i < (int)BubbleAction.Count; i++) {
				go = Instantiate (m_PrfBtnAction, m_Content);
				ab = go.GetComponent<ActionButton> ();
				ab.GiveData (new object[] {
					(BubbleAction)i
				});
				// DoAction later reads the clicked button's m_ActionType to choose what to do.
				ab.m_OnBtnClickClbck += DoAction;
				m_AllActions.Add ((BubbleAction)i, ab);
			}
		}

		private void PrepareTypeActions()
		{
			PrepareEveryWhere ();
			PrepareChat ();
			PrepareBans ();
		}

		/// <summary>
		/// Actions that need a chat message (copying its text, banning its author), so they are
		/// left out of the Everywhere view.
		/// </summary>
		private static bool IsOnlyChatAction(BubbleAction action)
		{
			switch (action) {
			case BubbleAction.CopyMessage:
			case BubbleAction.BanPlayer:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Everywhere view: every action except CopyMessage and BanPlayer, i.e. 18 of the 20,
		/// including the four timed bans.
		/// </summary>
		private void PrepareEveryWhere()
		{
			Dictionary<BubbleAction, ActionButton> dict = new Dictionary<BubbleAction, ActionButton>();

			for (int i = 0; i < (int)BubbleAction.Count; i++) {
				if(IsOnlyChatAction((BubbleAction)i))
				{
					continue;
				}
				dict.Add((BubbleAction)i, m_AllActions[(BubbleAction)i]);
			}
			m_Actions.Add(BubbleType.Everywhere, dict);
		}

		/// <summary>
		/// Chat view contains all 20 actions; the first assignment is replaced immediately by the
		/// second.
		/// </summary>
		private void PrepareChat()
		{
			Dictionary<BubbleAction, ActionButton> dict = new Dictionary<BubbleAction, ActionButton>();
			dict = new Dictionary<BubbleAction, ActionButton>();

			for (int i = 0; i < (int)BubbleAction.Count; i++)
			{
				dict.Add((BubbleAction)i, m_AllActions[(BubbleAction)i]);
			}
			m_Actions.Add(BubbleType.Chat, dict);
		}

		private static bool IsBanAction(BubbleAction action)
		{
			switch (action) {
			case BubbleAction.Ban5Min:
			case BubbleAction.BanHour:
			case BubbleAction.BanDay:
			case BubbleAction.BanWeek:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Returns 0 for any action that is not one of the four timed bans.
		/// </summary>
		private static int GetBanTime(BubbleAction action)
		{
			switch (action) {
			case BubbleAction.Ban5Min:
				return c_Ban5Min;
			case BubbleAction.BanHour:
				return c_BanHour;
			case BubbleAction.BanDay:
				return c_BanDay;
			case BubbleAction.BanWeek:
				return c_BanWeek;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Ban view holds only Ban5Min, BanHour, BanDay and BanWeek; it is shown after BanPlayer is
		/// clicked.
		/// </summary>
		private void PrepareBans()
		{
			Dictionary<BubbleAction, ActionButton> dict = new Dictionary<BubbleAction, ActionButton>();
			dict = new Dictionary<BubbleAction, ActionButton>();

			BubbleAction act;
			for (int i = 0; i < (int)BubbleAction.Count; i++)
			{
				act = (BubbleAction)i;
				if(IsBanAction(act))
				{
					dict.Add(act, m_AllActions[act]);
				}
			}
			m_Actions.Add(BubbleType.Ban, dict);
		}

		/// <summary>
		/// Hides through m_AllActions, so buttons of every view are covered.
		/// </summary>
		public void HideAllActions()
		{
			foreach (var item in m_AllActions)
			{
				item.Value.Hide();
			}
		}

		/// <summary>
		/// Refreshes m_Chat from the chat singleton each time actions are shown; it may end up
		/// null.
		/// </summary>
		private void GetChatAndParty()
		{
			m_Chat = null;
			m_Chat = Chat.GetInstance();

			if(m_Chat == null)
			{
				return;
			}
		}

		/// <summary>
		/// Swaps the visible buttons for the four ban lengths and re-anchors to the transform
		/// stored by the last SetPosition call.
		/// </summary>
		private void ShowActionsForBan()
		{
			HideAllActions ();
			ShowBanActions ();
			SetPosition (m_RtrsToAttach);
		}

		private void ShowBanActions()
		{
			var dict = m_Actions[BubbleType.Ban];
			foreach (var item in dict) {
				// Hide(false) is how this class shows a button.
				item.Value.Hide (false);
			}
		}

		/// <summary>
		/// Stores the message context before delegating, because ShowActions reads m_CurrMessage,
		/// m_ChatType and m_ShowForMates. The room argument is not used here.
		/// </summary>
		public void ShowActionsForChat(RegularChatMessage currMess, ChatRoom.ChatType chatType, ChatRoom room, RectTransform attachedTo, BubbleType btype, string playerId, string guildId, DorsaLor.Guild.GuildApi.GuildType guildType, string name, bool forMates, bool right)
		{
			m_ChatType = chatType;
			m_ShowForMates = forMates;
			m_CurrMessage = currMess;
			ShowActions(attachedTo, btype, playerId, guildId, guildType, name, right);
		}

		/// <summary>
		/// Three cases: the clicked id is the local player's own, the id is empty (a guild entry
		/// with no player), or it is another player. Buttons are only unhidden if the chosen view
		/// contains them, so each condition is filtered again by btype.
		/// </summary>
		public void ShowActions(RectTransform attachedTo, BubbleType btype, string playerId, string guildId, DorsaLor.Guild.GuildApi.GuildType guildType, string name, bool right = true, bool showExp = false)
		{
			m_Right = right;
			Hide(false, false);
			GetChatAndParty();

			// Starting from all hidden guarantees that only buttons whose conditions pass below
			// are visible.
			HideAllActions();

			m_PlayerId = playerId;
			m_GuildId = guildId;
			m_GuildType = guildType;
			m_Header.text = name;

			// All three BubbleType keys are added in Awake, so this lookup finds every enum value.
			Dictionary<BubbleAction, ActionButton> dict = m_Actions[btype];
			var partyInfo = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo();
			//------ EVERY PLACE
			//Every place when I ckick my info
			if (string.Equals(playerId, GUIManager.m_MyGameManager.m_LandLord.PlayerId))
			{
				// Own entry: a guild master is offered Delete Guild, any other guild member Leave
				// Guild.
				if(GUIManager.m_MyGameManager.m_LandLord.Guild != null)
				{
					if (GUIManager.m_MyGameManager.m_LandLord.Guild.AreYouGuildMaster())
					{
						if (dict.ContainsKey(BubbleAction.DeleteGuild))
						{
							//Show: Delete Guild
							dict[BubbleAction.DeleteGuild].Hide(false);
						}
					}
					else
					{
						if (dict.ContainsKey(BubbleAction.LeaveGuild))
						{
							//Show: Leave Guild
							dict[BubbleAction.LeaveGuild].Hide(false);
						}
					}
				}

				// Leave Party appears only when the local player is found among the current
				// party's members.
				if (partyInfo.HasParty(true))
				{
					PartyMember partyMember = partyInfo.GetMember(playerId);
					if (partyMember != null)
					{
						if(dict.ContainsKey(BubbleAction.LeaveParty))
						{
							dict[BubbleAction.LeaveParty].Hide(false);
						}
					}
				}
			}
			//Every place when I click someone else info, not a chat message
			else if (string.IsNullOrEmpty(playerId))
			{
				// With no player id only guild actions apply. Join appears when the local player
				// has no guild, Delete or Leave when it is their own guild, and Check Guild Info
				// for any guild id.
				if (!string.IsNullOrEmpty(guildId))
				{
					if (GUIManager.m_MyGameManager.m_LandLord.Guild == null)
					{
						if(dict.ContainsKey(BubbleAction.JoinGuild))
						{
							//Show: Join Guild if in Forum
							dict[BubbleAction.JoinGuild].Hide(false);
						}
					}
					else
					{
						if (string.Equals(guildId, GUIManager.m_MyGameManager.m_LandLord.Guild.GetGuildId()))
						{
							if (GUIManager.m_MyGameManager.m_LandLord.Guild.AreYouGuildMaster())
							{
								if(dict.ContainsKey(BubbleAction.DeleteGuild))
								{
									//Show: Delete Guild
									dict[BubbleAction.DeleteGuild].Hide(false);
								}
							}
							else
							{
								if(dict.ContainsKey(BubbleAction.LeaveGuild))
								{
									//Show: Leave Guild
									dict[BubbleAction.LeaveGuild].Hide(false);
								}
							}
						}
					}

					if(dict.ContainsKey(BubbleAction.CheckGuildInfo))
					{
						//Show: Check Guild Info
						dict[BubbleAction.CheckGuildInfo].Hide(false);
					}
				}
			}
			else //Every place when I click someone else info
			{
				// The guild chat room's member list is used below to test whether the clicked
				// player is in the local guild.
				ChatRoom chatRoom = Chat.GetInstance().GetRoom(ChatRoom.ChatType.Guild);

				bool hasInvitedParty = false;
				bool isFriend = false;
				bool inviteToParty = false;
				bool isPartyMember = false;

				// inviteToParty is true when there is no party or the clicked player is not in it;
				// isPartyMember is true otherwise.
				if (partyInfo.HasParty(true))
				{
					PartyMember partyMember = partyInfo.GetMember(playerId);

					if (partyMember == null)
					{
						inviteToParty = true;
					}
					else
					{
						//This player is my party member
						isPartyMember = true;
					}
				}
				else
				{
					inviteToParty = true;
				}

				// Swap Team needs the player to be in the party with a different party number, the
				// local player to be the party creator, and not to be spectating.
				if(IsPlayerInEnemyTeam(playerId) && AmIPartyBoss() && !AssembleTeamService.Instance.IsPlayerSpectrator() && dict.ContainsKey(BubbleAction.SwapTeam))
				{
					dict[BubbleAction.SwapTeam].Hide(false);
				}

				//Every place when I click someone else info, not a chat message
				bool hasGuild = !string.IsNullOrEmpty(guildId);
				// Only a guild master gets true here; it gates Kick From Guild and Invite To
				// Guild.
				bool canDeleteOrKickFromGuild = GUIManager.m_MyGameManager.m_LandLord.Guild != null && GUIManager.m_MyGameManager.m_LandLord.Guild.AreYouGuildMaster();

				if (hasGuild)
				{
					if (GUIManager.m_MyGameManager.m_LandLord.Guild == null)
					{
						if(dict.ContainsKey(BubbleAction.JoinGuild))
						{
							//Show: Join Guild if in Forum
							dict[BubbleAction.JoinGuild].Hide(false);
						}
					}
					else
					{
						if (string.Equals(GUIManager.m_MyGameManager.m_LandLord.Guild.GetGuildId(), guildId))
						{
							if (canDeleteOrKickFromGuild)
							{
								if(dict.ContainsKey(BubbleAction.KickFromGuild))
								{
									//Show: Kick from guild
									dict[BubbleAction.KickFromGuild].Hide(false);
								}
							}

							if (chatRoom != null)
							{
								// A clicked player who is listed in the guild chat and not in the
								// party can be invited to the party.
								ChatMember theOneInGuild = chatRoom.GetMembers().Find((ChatMember m) => { return string.Equals(m.GetPlayerId(), playerId); });
								if (theOneInGuild != null && inviteToParty)
								{
									if(dict.ContainsKey(BubbleAction.InviteParty))
									{
										//Show: Invite to party
										dict[BubbleAction.InviteParty].Hide(false);
										hasInvitedParty = true;
									}
								}
							}
						}
					}
				}

				// Fallback path: if guild membership did not already show Invite Party, being a
				// friend does.
				if (!hasInvitedParty)
				{
					isFriend = GUIManager.m_MyGameManager.m_LandLord.GetFriendsInfo().IsFriend(playerId);
					if (isFriend && inviteToParty)
					{
						if(dict.ContainsKey(BubbleAction.InviteParty))
						{
							//Show: Invite to party
							dict[BubbleAction.InviteParty].Hide(false);
							hasInvitedParty = true;
						}
					}
				}

				if(isPartyMember && AmIPartyBoss())
				{
					if(dict.ContainsKey(BubbleAction.KickParty))
					{
						dict[BubbleAction.KickParty].Hide(false);
					}
				}

				//Ban Server
				if (dict.ContainsKey(BubbleAction.BanPlayer) && GUIManager.m_MyGameManager.m_LandLord.GetPlayerPrivileges().CanBanInChat() && m_CurrMessage != null)
				{
					// Strictly greater status is required, so a moderator cannot ban someone of
					// equal status; nobody can ban while the local chat is banned.
					bool acceptedBan = GUIManager.m_MyGameManager.m_LandLord.GetPlayerPrivileges().GetStatus() > m_CurrMessage.GetPlayerStatus();
					bool isBaned = Chat.GetInstance().IsBaned();
					if (!isBaned && acceptedBan)
					{
						dict[BubbleAction.BanPlayer].Hide(false);
					}
				}

				// Exactly one of Add Friend and Remove Friend can appear, depending on the friend
				// list.
				if (!GUIManager.m_MyGameManager.m_LandLord.GetFriendsInfo().IsFriend(playerId))
				{
					if(dict.ContainsKey(BubbleAction.Friend))
					{
						//Show Add Friend
						dict[BubbleAction.Friend].Hide(false);
					}
				}
				else
				{
					if(dict.ContainsKey(BubbleAction.RemoveFriend))
					{
						//Show Remove Friend
						dict[BubbleAction.RemoveFriend].Hide(false);
					}
				}

				//REPORT AND MUTE NOT ALLOWED FOR PARTY - ALWAYS

				//Private
				if (m_ChatType == ChatRoom.ChatType.Private && m_Parent.GetWinType() == GUICanvasWindow.WindowType.Forum && !m_ShowForMates)
				{
					// Report and Mute are offered only for private chat in the Forum window
					// outside the mates view, and Report needs a message to attach.
					if (m_CurrMessage != null && dict.ContainsKey(BubbleAction.ReportPlayer))
					{
						dict[BubbleAction.ReportPlayer].Hide(false);
					}

					if(dict.ContainsKey(BubbleAction.MutePlayer))
					{
						//Show: Mute player
						dict[BubbleAction.MutePlayer].Hide(false);
					}
				}

				//Invite to Guild - MOBILE SESSION: Only if player not in any guild
				if (canDeleteOrKickFromGuild && !hasGuild && dict.ContainsKey(BubbleAction.InviteToGuild))
				{
						//Show Invite to Guild for all
						dict[BubbleAction.InviteToGuild].Hide(false);
				}
			}
			//----- END ------

			//Copy Message
			if (dict.ContainsKey(BubbleAction.CopyMessage) && m_CurrMessage != null && !string.IsNullOrEmpty(m_CurrMessage.Message))
			{
				// Copy appears only in the Chat view and only for a non-empty message text.
				dict[BubbleAction.CopyMessage].Hide(false);
			}

			//Add the guild / Assemble info
			SwitchExp(showExp);

			//KDA / Win Lose
			RectTransformExtension.ShowElement(m_WinLosePanel, false);
			RectTransformExtension.ShowElement(m_KdaPanel, false);

			//------ END --------
			SetPosition(attachedTo);
		}

		/// <summary>
		/// True only when the player is in the party but under another party number; for example,
		/// my number 1 and theirs 2 gives true. A non-member or missing party gives false.
		/// </summary>
		private bool IsPlayerInEnemyTeam(string playerId)
		{
			var partyInfo = GameManager.GetGameManager().m_LandLord.GetPartyInfo();
			if (partyInfo != null)
			{
				var member = partyInfo.GetMember(playerId);
				if(member != null)
				{
					var me = partyInfo.GetMe();
					return me.GetPartyNumber() != member.GetPartyNumber();
				}
			}
			return false;
		}

		/// <summary>
		/// The party creator counts as the boss, compared against the game manager's stored player
		/// id.
		/// </summary>
		private bool AmIPartyBoss()
		{
			PartyInfo info = GameManager.GetGameManager().m_LandLord.GetPartyInfo();
			var myPlayerId = GameManager.GetGameManager().m_MyPlayerId;

			return info != null && info.GetCreator() == myPlayerId;
		}

		/// <summary>
		/// Fills today and weekly experience for m_PlayerId from the local guild's member list.
		/// Example: base 120, bonus 30, rank max 200 gives baseExp 150, max 230, text "150/230". A
		/// bonus of 0 or less leaves baseExp at the base value.
		/// </summary>
		private void SwitchExp(bool show)
		{
			if (show)
			{
				if (GUIManager.m_MyGameManager.m_LandLord.Guild != null)
				{
					List<GuildMemberInfo> guildMembers = GUIManager.m_MyGameManager.m_LandLord.Guild.GetMembers();

					if (guildMembers != null)
					{
						GuildMemberInfo member = guildMembers.Find((GuildMemberInfo x) => { return x.GetId().Equals(m_PlayerId); });

						if (member != null)
						{
							GuildMemberInfo.GuildMemberExpInfo.DailyExpInfo dailyExp = member.GetExpInfo().GetExpInfo().GetDailyExp();
							CommonParameters.GuildsInfo.GuildRankInfo rankInfo = CommonParameters.GetGuildsInfo().GetRank(member.GetRank());

							int baseExp = (dailyExp.GetBonusExp() > 0) ? dailyExp.GetBaseExp() + dailyExp.GetBonusExp() : dailyExp.GetBaseExp();
							int max = dailyExp.GetBonusExp() + rankInfo.GetMaxExpGivePerDay();

							m_Today.text = StringBuffer.GetConcatString(baseExp.ToString(), "/", max.ToString());
							// The goal colour applies once earned experience reaches the
							// bonus-raised daily maximum.
							m_Today.color = (baseExp >= max) ? GUIColors.DAILYGOAL_MET : GUIColors.DEFAULT;

							m_Weekly.text = member.GetTotalExpInWeek().ToString();
							// The weekly colour follows the daily base cap flag, not the weekly
							// total.
							m_Weekly.color = (member.IsDailyBaseExpCapReached()) ? GUIColors.DAILYGOAL_MET : GUIColors.DEFAULT;
						}
						else
						{
							// Any missing piece (no guild, no member list, player not a member)
							// forces the group hidden instead of showing stale values.
							show = false;
						}
					}
					else
					{
						show = false;
					}
				}
				else
				{
					show = false;
				}
			}

			m_GrExperience.SetActive(show);
		}

		/// <summary>
		/// A pivot x of 0 makes the bubble extend right of the anchor and 1 extends it left. The
		/// vertical position is then clamped so the scaled bubble stays within the parent. Example:
		/// height 200 at scale 1 gives a half of 100, so in a parent 1080 high y is kept within 100
		/// to 980.
		/// </summary>
		protected override void SetPosition(RectTransform rtrs)
		{
			// Kept so ShowActionsForBan can re-anchor to the same element later.
			m_RtrsToAttach = rtrs;
			m_Content.pivot = new Vector2(m_Right ? 0 : 1, m_RTransform.pivot.y);
			m_Content.position = rtrs.position;

			Vector3 bubblePosition = m_Content.anchoredPosition;
			float height = ((m_Content.sizeDelta.y / 2) * m_Content.localScale.y);
			bubblePosition.y = (Mathf.Clamp(bubblePosition.y, height, m_Parent.GetHeight() - height));

			m_Content.anchoredPosition = bubblePosition;
		}

		/// <summary>
		/// Copy, Mute and Report pass anywhere; every other action requires the local player to be
		/// on their own planet.
		/// </summary>
		private bool isActionAllowed(BubbleAction action)
		{
			switch(action)
			{
			case BubbleAction.CopyMessage://The others should be free
				return true;
			case BubbleAction.MutePlayer://Mute player has its own verification
				return true;

			case BubbleAction.ReportPlayer:
				return true;
			default:
				return GUIManager.m_MyGameManager.IsOnMyPlanet();
			}
		}

		private static bool CanJoinGuild(DorsaLor.Guild.GuildApi.GuildType guildType)
		{
			return guildType == DorsaLor.Guild.GuildApi.GuildType.PUBLIC;
		}

		/// <summary>
		/// Checks the location rule first, then performs the action. Most branches hide the bubble
		/// afterwards, while the confirmation-window branches leave hiding to their confirm
		/// callbacks.
		/// </summary>
		private void DoAction(ComplexButton cbtn)
		{
			ActionButton ab = cbtn as ActionButton;

			if(!isActionAllowed(ab.m_ActionType))
			{
				GUIEventManager.OnMessageShow(GUICanvasForum.m_GuildOnPlanet, GUICanvasMessage.Kind.Normal);
				return;
			}

			switch (ab.m_ActionType)
			{
			case BubbleAction.JoinGuild:
				// Only PUBLIC guilds can be joined directly; other types get a message instead.
				if(CanJoinGuild(m_GuildType))
				{
					GUIManager.m_MyGameManager.m_RequestManager.JoinGuild(m_GuildId);
					Hide();
					var win = GUIManager.m_Instance.GetCurrWindow();
					// After joining, navigation goes to the guild manager: from the Forum it is
					// opened, from other windows the current one closes first, and nothing happens
					// if it is already open.
					if (win != null && win.m_WType != GUICanvasWindow.WindowType.GuildManager)
					{
						if (win.m_WType == GUICanvasWindow.WindowType.Forum)
						{
							GUIManager.m_Instance.OpenWindow(GUICanvasWindow.WindowType.GuildManager);
						}
						else
						{
							win.CloseAndOpen(GUICanvasWindow.WindowType.GuildManager);
						}
					}
				}
				else
				{
					GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("scm_ch_ji"), GUICanvasMessage.Kind.Normal);
				}
				break;
			case BubbleAction.DeleteGuild:
				// Confirmation windows take a confirm callback that performs the request and a
				// cancel callback that goes back.
				GUIManager.m_Instance.OpenDeleteGuild(DeleteGuildConfirmed, ActionWasCancelled);
				break;
			case BubbleAction.KickFromGuild:
				GUIManager.m_Instance.OpenKickFromGuild(RemoveFromGuildConfirmed, ActionWasCancelled);
				break;
			case BubbleAction.LeaveGuild:
				GUIManager.m_Instance.OpenLeaveGuild(LeaveGuildConfirmed, ActionWasCancelled);
				break;
			case BubbleAction.InviteToGuild:
				GUIManager.m_MyGameManager.m_RequestManager.InviteToGuild(m_PlayerId);
				Hide();
				break;
			case BubbleAction.InviteParty:
				var party = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo();
				// Invites are allowed with no party or fewer than 4 members: with 3 members the
				// invite is sent, with 4 a limit message is shown instead.
				if(!party.HasParty(true) || party.GetMembers().Count < 4)
				{
					GUIManager.m_MyGameManager.InviteToParty(m_PlayerId);
					Hide();
				}
				else
				{
					GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization(GUICanvasPreArena.c_MaxInvitesSent), GUICanvasMessage.Kind.Normal);
				}
				break;
			case BubbleAction.KickParty:
				GUIManager.m_MyGameManager.KickFromParty(m_PlayerId);
				Hide ();
				break;
			case BubbleAction.LeaveParty:
				GUIManager.m_MyGameManager.LeaveParty();
				Hide ();
				break;
			case BubbleAction.BanPlayer:
				ShowActionsForBan ();
				// Returns before the end so the bubble stays open to show the ban lengths.
				return; //Don't hide when this action is clicked
			case BubbleAction.Ban5Min:
			case BubbleAction.BanHour:
			case BubbleAction.BanDay:
			case BubbleAction.BanWeek:
				// Bans for the chosen number of seconds with an empty reason string.
				GUIManager.m_MyGameManager.BanUser(m_PlayerId, GetBanTime(ab.m_ActionType), string.Empty);
				Hide ();
				break;
			case BubbleAction.Friend:
				InstanceErrors addRes = GUIManager.m_MyGameManager.AddFriend (m_PlayerId);
				Hide ();
				break;
			case BubbleAction.RemoveFriend:
				GUIManager.m_Instance.OpenRemoveFriend(RemoveFriendConfirmed, ActionWasCancelled);
				break;
			case BubbleAction.ReportPlayer:
				// Relies on m_CurrMessage being set; ShowActions shows this button only when it
				// is. A message already reported gets a notice instead of a second report.
				if (m_CurrMessage.Reported)
				{
					GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("scm_ch_mr"), GUICanvasMessage.Kind.Normal);
					Hide();
				}
				else
				{
					GUIManager.m_Instance.OpenReportPlayer(ReportPlayerConfirmed, ActionWasCancelled);
				}
				break;
			case BubbleAction.MutePlayer:
				GUIManager.m_Instance.OpenMutePlayer(MutePlayerConfirmed, ActionWasCancelled);
				break;
			case BubbleAction.SwapTeam:
				GameManager.GetGameManager().SwitchPartyNumber(GameManager.GetGameManager().m_MyPlayerId, m_PlayerId);
				Hide();
				break;
			case BubbleAction.CopyMessage:
				// Copies the stored message text to the system clipboard.
				UniClipboard.SetText(m_CurrMessage.Message);
				Hide();
				break;
			}
		}

		/// <summary>
		/// Unlike the other confirm callbacks this does not hide the bubble.
		/// </summary>
		private void MutePlayerConfirmed()
		{
			ChatHistory_New.GetInstance().MutePlayer(m_PlayerId);
		}

		private void RemoveFriendConfirmed()
		{
			GUIManager.m_MyGameManager.RemoveFriend(m_PlayerId);
			Hide();
		}

		/// <summary>
		/// Collects the messages to attach from chat history before sending. currMess is captured
		/// locally so the success callback marks the message that was actually reported.
		/// </summary>
		private void ReportPlayerConfirmed()
		{
			List<JSONClass> messWithNoVal = ChatHistory_New.GetInstance().GetMessagesToReport(m_CurrMessage, m_ChatType);
			RegularChatMessage currMess = m_CurrMessage;
			BaseRequest.EventCallback onReport = delegate(BaseRequest request) {
				if (request.m_Status == RequestStatus.Success) {
					if (currMess != null)
					{
						currMess.Reported = true;
					}
					AnalyticsEvents.ReportUser(GUIManager.m_MyGameManager.m_LandLord.PlayerId, GUIManager.m_MyGameManager.m_LandLord.m_PlayerName, m_PlayerId);
				}
			};
			GUIManager.m_MyGameManager.m_RequestManager.ReportUser(m_PlayerId, messWithNoVal, onReport);
			Hide ();
		}

		private void RemoveFromGuildConfirmed()
		{
			// The header text, set to the player's name in ShowActions, is passed along with the
			// id.
			GUIManager.m_MyGameManager.m_RequestManager.KickPersonFromGuild(m_PlayerId, m_Header.text);
			Hide ();
		}

		private void DeleteGuildConfirmed()
		{
			GUIManager.m_MyGameManager.m_RequestManager.DeleteGuild();
			Hide ();
		}

		private void LeaveGuildConfirmed()
		{
			GUIManager.m_MyGameManager.m_RequestManager.LeaveGuild();
			Hide ();
		}

		/// <summary>
		/// Cancelling a confirmation window runs the base back-touch handling.
		/// </summary>
		private void ActionWasCancelled()
		{
			BackTouchClbck ();
		}

		/// <summary>
		/// Clears the stored player, guild and header so the next show starts from fresh ids; the
		/// message context is not cleared here.
		/// </summary>
		protected override void OnDisable()
		{
			m_Chat = null;
			m_PlayerId = string.Empty;
			m_Header.text = string.Empty;
			m_GuildId = string.Empty;
		}

		#region Kda / Win Lose
		/// <summary>
		/// The KDA and Win/Lose panels are shown one at a time: each method hides the other panel
		/// before filling its own counts.
		/// </summary>
		public void ShowKdaPanel(string kills, string deaths, string sup)
		{
			RectTransformExtension.ShowElement(m_WinLosePanel, false);
			RectTransformExtension.ShowElement(m_KdaPanel, true);

			m_KillsCount.text = kills;
			m_DeathsCount.text = deaths;
			m_SupportCount.text = sup;
		}

		public void ShowWinLosePanel(string win, string lose)
		{
			RectTransformExtension.ShowElement(m_WinLosePanel, true);
			RectTransformExtension.ShowElement(m_KdaPanel, false);

			m_WinCount.text = win;
			m_LoseCount.text = lose;
		}
		#endregion
	}
}
