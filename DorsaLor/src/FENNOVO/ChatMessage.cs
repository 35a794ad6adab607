/*
 * Renders one network chat message as a reusable Unity UI row. SetInfo picks a branch by the
 * message's runtime subtype, and each Apply method first calls SetMessageType to show or hide the
 * panel groups, then fills guild, name and text through SetGuild, SetUserName and SetMessage.
 * SetUserName reads m_PlayerId and m_GuildId, so callers assign the player id and call SetGuild
 * before it. The player badge is a pooled prefab: it is released in OnDisable and rebuilt in
 * OnEnable from the stored message. Custom match invites add a join button whose lock state
 * UpdateJoinLock recomputes on each SetInfo.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Info;
using DorsaLor.Guild;
using DorsaLor.Network.Chat;
using UnityEngine.Events;

namespace FENNOVO
{
	public class ChatMessage : MonoBehaviour
	{
		public Graphic m_Back;

		public GameObject m_GrUser;
		public GameObject m_GrGuild;
		public GameObject m_GrAchievement;
		public GameObject m_GuildIconBorder;

		public Text m_Time;

		public Button m_BtnUserInfo;
		public Text m_UserName;

		public Image m_GuildIcon;
		public Text m_GuildName;

		public Text m_Message;

		public Image m_AchIcon;
		public Text m_AchName;

		[Header("Invite")]
		public GameObject m_GroupInviteState;
		public GameObject m_GroupInviteOverlay;
		public Text m_InviteState;
		public Text m_PartySize;
		public Image m_ArenaImage;
		public Text m_JoinFeeTitle;
		public Text m_JoinFeeValue;
		public Image m_JoinFeeCurrency;
		public Text m_PrizeTitle;
		public Text m_PrizeValue;
		public Image m_PrizeCurrency;
		public TextButton m_JoinButton;
		public Image m_LeagueIcon;
		public GameObject m_EntryFeeGroup;
		public GameObject m_PrizeGroup;

		[Header("Achievement")]
		public Text m_AchievementText;

		public RectTransform m_BadgePlace;

		/// <summary>
		/// Invoked with this row when the user-info button is clicked; it is never called while it
		/// is null.
		/// </summary>
		public UnityAction<ChatMessage> m_OnUserInfoClickClbck;

		/// <summary>
		/// Holds the arena sprite assigned in the editor, captured in Awake, and used by
		/// GetArenaImage when the pool has no image for an arena name.
		/// </summary>
		private Sprite m_DefaultArenaImage;
		/// <summary>
		/// Holds the entry fee of the last custom match message. IsJoinBlocked checks resources
		/// against it, including when a lose penalty is shown in the fee slot instead.
		/// </summary>
		private Price m_JoinFee;
		/// <summary>
		/// Holds the pooled badge instance under m_BadgePlace. It is null after OnDisable until
		/// UpdateBadge builds a new one.
		/// </summary>
		private PlayerBadgeInfo m_BadgeInfo;

		private void OnUserInfoClick()
		{
			if (m_OnUserInfoClickClbck != null)
			{
				m_OnUserInfoClickClbck(this);
			}
		}

		public enum MessageType
		{
			Common,
			GuildChange,
			Achievement,
			CustomMatch
		}

		private DorsaLor.Network.Chat.ChatMessage m_ChatMessage;
		public DorsaLor.Network.Chat.ChatMessage CurrentChatMessage
		{
			get { return m_ChatMessage; }
			private set { m_ChatMessage = value; }
		}

		[NonSerialized]
		public RectTransform m_RTransform;
		public int AchievementId {get; private set;}
		[NonSerialized]
		public string m_PlayerId;
		[NonSerialized]
		public string m_GuildId;
		[NonSerialized]
		public GuildApi.GuildType m_GuildType;

		private MessageType m_MType;
		public MessageType Type
		{
			get { return m_MType; }	
		}

		void Awake()
		{
			m_RTransform = transform as RectTransform;
			// Registers the listener once, so clicks go through UserInfoClick to the optional
			// callback.
			m_BtnUserInfo.onClick.AddListener(UserInfoClick);

			m_JoinButton.m_OnBtnClickClbck += OnJoinParty;
			// Init runs after the click handler is attached.
			m_JoinButton.Init();

			Localize();

			// Must run before any SetInfo call, or GetArenaImage would fall back to a null
			// default.
			m_DefaultArenaImage = m_ArenaImage.sprite;
		}

		void Localize()
		{
			m_InviteState.text = LocalizationManager.GetLocalization ("win_cht_cm");
			m_JoinFeeTitle.text = LocalizationManager.GetLocalization ("win_cht_ef");
			m_PrizeTitle.text = LocalizationManager.GetLocalization ("win_cht_vp");
			m_JoinButton.SetText (LocalizationManager.GetLocalization ("win_cht_j"));
		}

		void OnJoinParty(ComplexButton arg0)
		{
			CustomMatchChatMessage customMatchMessage = m_ChatMessage as CustomMatchChatMessage;
			if (customMatchMessage != null)
			{
				// Puts the button into the same state IsJoinBlocked uses for a blocked join before
				// the request is sent.
				m_JoinButton.SwitchButton (true, true);
				GameManager.GetGameManager().JoinCustomMatch(customMatchMessage.PartyId);
			}
		}

		void UserInfoClick()
		{
			OnUserInfoClick();
		}

		void SetMessageType(MessageType mtype)
		{
			m_MType = mtype;

			// Only Common and Achievement rows catch raycasts and enable the user-info button.
			// CustomMatch rows show the user group but cannot be clicked.
			m_Back.raycastTarget = (
				(m_MType == MessageType.Common) || 
				(m_MType == MessageType.Achievement));

			m_BtnUserInfo.interactable = (
				(m_MType == MessageType.Common) || 
				(m_MType == MessageType.Achievement));

			switch (m_MType)
			{
			case MessageType.Common:
				m_GrUser.SetActive (true);
				m_GrAchievement.SetActive (false);
				m_Message.gameObject.SetActive (true);

				m_GroupInviteOverlay.SetActive(false);
				m_GroupInviteState.SetActive(false);
				m_Time.gameObject.SetActive(true);
				break;
			case MessageType.Achievement:
				m_GrUser.SetActive (true);
				m_GrAchievement.SetActive (true);
				m_Message.gameObject.SetActive (false);

				m_GroupInviteOverlay.SetActive(false);
				m_GroupInviteState.SetActive(false);
				m_Time.gameObject.SetActive(true);
				break;
			case MessageType.GuildChange:
				m_GrUser.SetActive (false);
				m_GrAchievement.SetActive (false);
				m_Message.gameObject.SetActive (true);

				m_GroupInviteOverlay.SetActive(false);
				m_GroupInviteState.SetActive(false);
				m_Time.gameObject.SetActive(true);
				break;
			case MessageType.CustomMatch:
				m_GrUser.SetActive (true);
				m_GrAchievement.SetActive (false);
				m_GroupInviteOverlay.SetActive(true);
				m_GroupInviteState.SetActive(true);
				m_Message.gameObject.SetActive(false);
				m_Time.gameObject.SetActive(false);
				break;
			}
		}

		/// <summary>
		/// Returns early on null. When the same message object is passed again, only the join lock
		/// is refreshed, so a list can call this on every redraw cheaply.
		/// </summary>
		public void SetInfo(DorsaLor.Network.Chat.ChatMessage message, int index, ChatRoom.ChatType chatType)
		{
			if (message == null)
			{
				return;
			}

			if (CurrentChatMessage != message)
			{
				CurrentChatMessage = message;

				// Hidden first. Only branches that call UpdateBadge show it again, so a guild
				// message of an unhandled subtype ends with no badge.
				m_BadgePlace.gameObject.SetActive(false);

				Color backColor = m_Back.color; 
				CommonParameters.ChatMessageColor chatMessageColor = CommonParameters.GetChatMessageColors().GetChatMessageColor(message.GetPlayerStatus());
				// Rows alternate by index parity using the colour pair for the sender's status.
				// For example, index 4 uses m_BgColorFirst and index 7 uses m_BgColorSecond.
				backColor = index % 2 == 0 ? chatMessageColor.m_BgColorFirst : chatMessageColor.m_BgColorSecond;

				m_GuildIconBorder.SetActive(message.GetPlayerStatus() != PlayerPrivileges.Status.Developer);

				// The custom match subtype is tested before the regular subtype. Anything else
				// goes to ApplyGuildMessage.
				CustomMatchChatMessage customMatchMessage = message as CustomMatchChatMessage;
				if (customMatchMessage != null)
				{
					UpdateBadge(customMatchMessage.BadgeId);
					ApplyCustomMatchMessage(customMatchMessage, chatType);
				}
				else
				{
					RegularChatMessage regularMessage = message as RegularChatMessage;
					if (regularMessage != null)
					{
						UpdateBadge(regularMessage.BadgeId);
						ApplyRegularMessage(regularMessage, chatType);
					}
					else
					{
						ApplyGuildMessage(message);
					}
				}

				// message.Time is added as seconds to ServerTime.Jan1St1970, and the result is
				// converted to local time and shown as a short time.
				m_Time.text = TimeZone.CurrentTimeZone.ToLocalTime(ServerTime.Jan1St1970.AddSeconds(message.Time)).ToShortTimeString();
				m_Back.color = backColor;
			}

			UpdateJoinLock();
		}

		void UpdateBadge(int badgeid)
		{
			// A new badge is built when none is held or the slot has lost its children. Otherwise
			// the existing instance is reused with the new id.
			if (m_BadgeInfo == null || m_BadgePlace.childCount == 0)
			{
				m_BadgeInfo = PlayerBadgeInfo.GetAndSetupPlayerBadgeInfo(m_BadgePlace, badgeid);
			}
			else
			{ 
				m_BadgeInfo.SetBadgeFromInt(badgeid);
			}
			m_BadgePlace.gameObject.SetActive(true);
		}

		void ApplyCustomMatchMessage(CustomMatchChatMessage message, ChatRoom.ChatType chatType)
		{
			m_PlayerId = message.PlayerId;

			SetMessageType(MessageType.CustomMatch);
			SetGuild(message.GuildName, message.GuildId, message.GuildType, chatType, message.GetPlayerStatus());
			// m_PlayerId is set above, and SetGuild has updated m_GuildId, before SetUserName
			// reads both to choose the name colour.
			SetUserName(message.PlayerName, message.HasGuild ? message.GuildName : null, chatType, message.GetPlayerStatus());

			m_ArenaImage.sprite = GetArenaImage(message.ArenaName);
			// The party capacity is the literal 6, the same value IsJoinBlocked treats as full.
			// For example, 4 members shows "4/6".
			m_PartySize.text = string.Format("{0}/{1}", message.MembersCount, 6);
			m_LeagueIcon.sprite = GUIPool.m_Instance.GetLeagueIcon(message.League);
			m_LeagueIcon.preserveAspect = true;

			Price entryFee = message.EntryFee;
			Price prize = message.RewardForWin;
			Price lose = message.RewardForLose;

			// The fee slot appears when either the entry fee or the lose reward is positive, and
			// the entry fee takes precedence. For example, fee 0 and lose 50 shows 50 with the
			// win_cht_lp title. Fee 30 and lose 50 shows 30.
			m_EntryFeeGroup.SetActive(entryFee.m_Value > 0 || lose.m_Value > 0);
			m_PrizeGroup.SetActive(prize.m_Value > 0);

			if (entryFee.m_Value > 0)
			{
				m_JoinFeeCurrency.sprite = GUIPool.m_Instance.GetResourceImage(entryFee.m_Type);
				m_JoinFeeValue.text = entryFee.m_Value.ToString();
				// The title is set again for each message because the lose branch replaces the one
				// set in Localize.
				m_JoinFeeTitle.text = LocalizationManager.GetLocalization("win_cht_ef");
			}
			else if (lose.m_Value > 0)
			{
				m_JoinFeeCurrency.sprite = GUIPool.m_Instance.GetResourceImage(lose.m_Type);
				m_JoinFeeValue.text = lose.m_Value.ToString();
				m_JoinFeeTitle.text = LocalizationManager.GetLocalization("win_cht_lp");
			}

			if (prize.m_Value > 0)
			{ 
				m_PrizeCurrency.sprite = GUIPool.m_Instance.GetResourceImage(prize.m_Type);
				m_PrizeValue.text = prize.m_Value.ToString();
			}

			// Assigned before IsJoinBlocked on the next line, which reads it for the resource
			// check.
			m_JoinFee = entryFee;
			m_JoinButton.SwitchButton(IsJoinBlocked(message), true);
		}

		public void UpdateJoinLock()
		{
			// Returns while the row is inactive. OnEnable does not call this, so the lock is
			// refreshed on the next SetInfo.
			if (!gameObject.activeSelf || !gameObject.activeInHierarchy) return;
			CustomMatchChatMessage customMatchMessage = CurrentChatMessage as CustomMatchChatMessage;
			if (customMatchMessage != null)
			{
				m_JoinButton.SwitchButton(IsJoinBlocked(customMatchMessage), true);
			}
		}

		/// <summary>
		/// Blocks when the local player is in a party, the party has 6 members, the message was
		/// posted by the local player, or resources cannot cover m_JoinFee.
		/// </summary>
		bool IsJoinBlocked(CustomMatchChatMessage message)
		{
			return (
				AreWeInParty()
				|| message.MembersCount == 6
				|| m_PlayerId == GameManager.GetGameManager().m_MyPlayerId
				|| !GameManager.GetGameManager().m_LandLord.IsResourcesEnough(m_JoinFee)
			);
		}

		void ApplyGuildMessage(DorsaLor.Network.Chat.ChatMessage message)
		{
			SetMessageType(MessageType.GuildChange);

			JoinGuildChatMessage joinGuildMessage = message as JoinGuildChatMessage;
			if (joinGuildMessage != null)
			{
				// Join and leave rows keep the player id so the row still identifies a player even
				// though the user group is hidden.
				m_PlayerId = joinGuildMessage.PlayerId;

				UpdateBadge(joinGuildMessage.BadgeId);
				SetMessage(string.Format(GUICanvasForum.m_JoinedGuild, joinGuildMessage.Name), GUICanvasForum.ChatMessageType.JoinGuild);
			}
			else
			{
				LeaveGuildChatMessage leaveGuildMessage = message as LeaveGuildChatMessage;
				if (leaveGuildMessage != null)
				{
					// For a leave message the requester becomes the row's player. When the
					// requester equals the leaving player it is shown as leaving; otherwise it is
					// formatted with the requester and Name as a kick.
					m_PlayerId = leaveGuildMessage.RequesterPlayerId;

					if (string.Equals(leaveGuildMessage.RequesterPlayerId, leaveGuildMessage.PlayerId))
					{
						SetMessage(string.Format(GUICanvasForum.m_LeftGuild, leaveGuildMessage.RequesterName), GUICanvasForum.ChatMessageType.LeaveGuild);
					}
					else
					{
						SetMessage(string.Format(GUICanvasForum.m_Kicked, leaveGuildMessage.RequesterName, leaveGuildMessage.Name), GUICanvasForum.ChatMessageType.LeaveGuild);
					}

					UpdateBadge(leaveGuildMessage.BadgeId);
				}
				else
				{
					AchievementGainedChatMessage achMessage = message as AchievementGainedChatMessage;
					if (achMessage != null)
					{
						// The achievement subtype arrives through this path and switches the type
						// from GuildChange to Achievement.
						ApplyAchievementMessage(achMessage);
					}
				}
			}
		}

		void ApplyRegularMessage(RegularChatMessage message, ChatRoom.ChatType chatType)
		{
			SetMessageType(MessageType.Common);
			m_PlayerId = message.PlayerId;

			SetGuild(message.GuildName, message.Guild, message.GuildType, chatType, message.GetPlayerStatus());
			SetUserName(message.CharName, message.HasGuild() ? message.GuildName : null, chatType, message.GetPlayerStatus());
			SetMessage(message.Message, GUICanvasForum.ChatMessageType.Regular);
		}

		void SetGuild(string guildName, string guildId, GuildApi.GuildType guildType, ChatRoom.ChatType chatType, PlayerPrivileges.Status status)
		{
			// An empty or null guild name means no guild. In that case the stored guild id is
			// cleared, which SetUserName relies on for its same-guild check.
			bool has_guild = !string.IsNullOrEmpty(guildName);
			if (chatType == ChatRoom.ChatType.Guild)
			{
				// In the guild chat the guild group is always hidden, because every sender shares
				// the reader's guild.
				m_GrGuild.SetActive(false);
			}
			else
			{
				m_GrGuild.SetActive(has_guild);
				if (has_guild)
				{
					if (status != PlayerPrivileges.Status.Developer)
					{
						// Developers get the special icon instead of the icon looked up by guild
						// id.
						m_GuildIcon.sprite = GUIManager.GetGuildIcon(guildId).sprite;
					}
					else
					{
						m_GuildIcon.sprite = GUIManager.GetSpecialGuildIcon().sprite;
					}
				}
			}

			m_GuildName.text = has_guild ? guildName : string.Empty;
			m_GuildName.color = Color.white;

			m_GuildId = has_guild ? guildId : string.Empty;
			m_GuildType = guildType;
		}

		void SetUserName(string charName, string guildName, ChatRoom.ChatType chatType, PlayerPrivileges.Status status)
		{
			// Colour precedence: the reader's own name, then any sender in guild chat, then a
			// sender whose non-empty guild id matches the reader's guild, and otherwise the colour
			// for the sender's status.
			bool isMyName = string.Equals(m_PlayerId, GUIManager.m_MyGameManager.m_MyPlayerId);

			var chatMessageColors = CommonParameters.GetChatMessageColors();
			CommonParameters.ChatMessageColor color = chatMessageColors.GetChatMessageColor(status);

			m_UserName.color = color.m_NameColor;

			if (isMyName)
			{
				m_UserName.color = chatMessageColors.m_MyNameColor;
			}
			else if (chatType == ChatRoom.ChatType.Guild)
			{
				m_UserName.color = chatMessageColors.m_MyCoGuildNameColor;
			}
			else if (GUIManager.m_MyGameManager.m_LandLord.Guild != null)
			{
				if (!string.IsNullOrEmpty(guildName) && string.Equals(GUIManager.m_MyGameManager.m_LandLord.Guild.GetGuildId(), m_GuildId))
					m_UserName.color = chatMessageColors.m_MyCoGuildNameColor;
				else
					m_UserName.color = color.m_NameColor;
			}
			else
			{
				m_UserName.color = color.m_NameColor;
			}

			m_UserName.text = charName;
		}

		void ApplyAchievementMessage(AchievementGainedChatMessage message)
		{
			SetMessageType(MessageType.Achievement);
			m_PlayerId = message.PlayerId;

			// Passing the Guild chat type means the same-guild comparison, which would read an
			// m_GuildId not yet reset by SetGuild on the next line, is never reached.
			SetUserName(message.CharName, null, ChatRoom.ChatType.Guild, message.GetPlayerStatus());
			SetGuild(string.Empty, string.Empty, GuildApi.GuildType.PUBLIC, ChatRoom.ChatType.Guild, message.GetPlayerStatus());
			SetMessage(message.Message, GUICanvasForum.ChatMessageType.Regular);

			AchievementId = Convert.ToInt32(message.AchId);

			AchievementGroup achieveGroup = AchievementManager.GetAchieveByID(AchievementId);
			// When the id is unknown the achievement text is not touched and keeps whatever a
			// previous message left in this reused row.
			if (achieveGroup != null)
			{
				m_AchievementText.text = string.Format(LocalizationManager.GetLocalization("win_cht_ach"), LocalizationManager.GetAchieveLocalization(achieveGroup));
			}

			UpdateBadge(message.BadgeId);
		}

		void SetMessage(string value, GUICanvasForum.ChatMessageType type)
		{
			m_Message.text = value;
			// Other message types leave the previous text colour in place.
			switch (type)
			{
			case GUICanvasForum.ChatMessageType.Regular:
				m_Message.color = Color.white;
				break;
			case GUICanvasForum.ChatMessageType.JoinGuild:
				m_Message.color = GUIColors.MYCOLOR;
				break;
			case GUICanvasForum.ChatMessageType.LeaveGuild:
				m_Message.color = GUIColors.ENEMY;
				break;
			}
		}

		bool AreWeInParty()
		{
			PartyInfo myPartyInfo = GameManager.GetGameManager().m_LandLord.GetPartyInfo();
			// A null party info counts as not in a party.
			return (myPartyInfo != null && myPartyInfo.HasParty(true));
		}

		Sprite GetArenaImage(string arenaName)
		{
			Sprite arenaImage = GUIPool.m_Instance.GetArenaImage(arenaName);
			return arenaImage != null ? arenaImage : m_DefaultArenaImage;
		}

		void OnDisable()
		{
			if (m_BadgeInfo == null)
			{
				return;
			}

			// Returns the badge to the prefab buffer and drops the reference, so UpdateBadge
			// builds a fresh one when the row is enabled again.
			PrefabsBuffer.LetPrefabGo(m_BadgeInfo.gameObject);
			m_BadgeInfo = null;
		}

		void OnEnable()
		{
			// Rebuilds the badge released in OnDisable for the message already shown. A row that
			// has not yet received a message stays without one.
			if (CurrentChatMessage != null)
			{
				UpdateBadge(CurrentChatMessage.BadgeId);
			}
		}
	}
}
