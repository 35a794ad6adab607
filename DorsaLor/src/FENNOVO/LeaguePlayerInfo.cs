/*
 * Fills one row of the league table, either from a LeagueMember or, when the member is null, as
 * the special instant-promotion row. SetInfo writes the position, name, rating, guild block,
 * background colour and badge, and then sets the chest and arrow state. The badge comes from a
 * pool and goes back to PrefabsBuffer when the row becomes the instant row or is disabled.
 * Clicking the row raises m_OnSelect with the row itself, and the GuildId, GuildType, PlayerId and
 * PlayerName properties let the handler read who was picked.
 */
using System;
using DorsaLor.League;
using DorsaLor.Guild;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
	[RequireComponent(typeof(Button))]
	public class LeaguePlayerInfo : MonoBehaviour
	{
		public Image m_Arrow;
		public Text m_Position;
		public Text m_PlayerName;
		public Text m_PlayerNameInGuild;
		public GameObject m_GrGuild;
		public Text m_GuildName;
		public Image m_GuildIcon;
		public Text m_Rating;
		public GameObject m_GrChest;
		public Image m_Chest;
		public Image m_Back;
		
		public RectTransform m_RTransform;
		
		public RectTransform m_BadgePlace;

		public Action<LeaguePlayerInfo> m_OnSelect;
		
		private LeagueMember m_Mem;
		private string m_GuildId;
		private GuildApi.GuildType m_GuildType;
		private GameObject m_GOArrow;
		private RectTransform m_RTrsArrow;
		private RectTransform m_RTrsPlName;

		private static Vector2 m_NameWGuildMin;
		private static Vector2 m_NameWGuildMax;
		
		/// <summary>
		/// Shared by all rows; flipping the Y scale lets the same arrow sprite point down.
		/// </summary>
		private static Vector3 m_ArrowUp;
		private static Vector3 m_ArrowDown;
		
		private PlayerBadgeInfo m_BadgeInfo;

		public GuildApi.GuildType GuildType
		{
			get { return m_GuildType; }
		}

		public string GuildId
		{
			get
			{
				return m_GuildId;
			}
		}

		public string PlayerId
		{
			// Null on the instant-promotion row, since m_Mem is cleared there.
			get { return m_Mem != null ? m_Mem.GetId() : null; }
		}

		public string PlayerName
		{
			get { return m_Mem != null ? m_Mem.GetName() : null; }
		}

		private void Awake()
		{
			m_GOArrow = m_Arrow.gameObject;
			m_RTrsArrow = m_Arrow.transform as RectTransform;
			m_RTrsPlName = m_PlayerName.transform as RectTransform;
			
			m_NameWGuildMin.x = m_RTrsPlName.anchorMin.x;
			m_NameWGuildMin.y = m_RTrsPlName.anchorMin.y;
			m_NameWGuildMax.x = m_RTrsPlName.anchorMax.x;
			m_NameWGuildMax.y = m_RTrsPlName.anchorMax.y;
			
			m_ArrowUp = new Vector3(1, 1, 1);
			m_ArrowDown = new Vector3(1, -1, 1);
			
			// Overwrites the public field with this row's own RectTransform.
			m_RTransform = transform as RectTransform;
			
			var selfBtn = GetComponent<Button>();
			
			selfBtn.onClick.AddListener(OnClick);
		}

		private void OnClick()
		{
			if (m_OnSelect != null)
			{
				m_OnSelect.Invoke(this);
			}
		}

		// mem = null if instant league
		public void SetInfo(LeagueMember mem, string chestPurchName, bool standChest, bool forceUpdate)
		{
			if (mem != null)
			{
				// Returning here for the same member without force also skips SetChest, so the
				// chest and arrow keep their last state.
				if (m_Mem == mem && !forceUpdate)
				{
					return;
				}
				m_Mem = mem;
				// Re-shows the arrow, position and guild group that the instant row hid.
				HidePlayerContent(false);
				m_Position.text = m_Mem.GetPosition().ToString();
				m_PlayerName.text = m_Mem.GetName();
				m_PlayerNameInGuild.text = m_Mem.GetName();
				m_Rating.text = m_Mem.GetRating().ToString();
				
				var haveGuild = m_Mem.HasGuild();
				m_GrGuild.SetActive(haveGuild);
				// With a guild, the name is shown inside the guild group through
				// m_PlayerNameInGuild, and the plain name label is hidden below.
				if (haveGuild)
				{
					m_GuildName.text = m_Mem.GetGuildInfo().GetName();
					m_GuildId = m_Mem.GetGuildInfo().GetId();
					m_GuildType = m_Mem.GetGuildInfo().GetGuildType();
					var guild = GUIManager.GetGuildIcon(m_GuildId);
					// When no icon is found, the sprite is set to null.
					m_GuildIcon.sprite = guild == null ? null : guild.sprite;
					m_GrGuild.SetActive(true);
				}
				else
				{
					m_GuildId = String.Empty;
					m_GrGuild.SetActive(false);
				}
				
				m_PlayerName.gameObject.SetActive(!haveGuild);
				
				// The local player's row is highlighted; ids are compared ignoring case.
				var isMe = string.Equals(m_Mem.GetId(), GUIManager.m_MyGameManager.m_LandLord.PlayerId, StringComparison.OrdinalIgnoreCase);
				m_Back.color = isMe ? GUIColors.LG_MYSELF : GUIColors.LG_OTHER;

				{
					var info = GUIManager.m_MyGameManager.m_LandLord.GetLeagueInfo();
					var crystalsForTops = CommonParameters.GetCrystalsRewardForTops().GetCrystalsReward(info.GetLeague(),
						info.GetDivision(), m_Mem.GetPosition());
				}
				
				SetBadge();
			}
			else
			{
				m_Mem = null;
				HidePlayerContent(true);
				// On the instant row the name label shows the promotion text and the rating label
				// shows the marks needed for an instant update.
				m_PlayerName.text = GUICanvasLeague.c_InstantPromotion;
				m_PlayerName.gameObject.SetActive(true);
				m_Back.color = GUIColors.GUILD_MSTR;
				m_Rating.text = GUICanvasLeague.GetMarksForInstantUpdate().ToString();
				ReleaseBadge();
			}
			// Runs for both branches.
			SetChest(chestPurchName, standChest);
		}

		private void SetBadge()
		{
			if (m_Mem == null)
			{
				ReleaseBadge();
				return;
			}
			
			// Creates a badge when there is none or its place has lost the child; otherwise it
			// reuses the existing badge and only updates its data.
			if (m_BadgeInfo == null || m_BadgePlace.childCount == 0)
			{
				m_BadgeInfo = PlayerBadgeInfo.GetAndSetupPlayerBadgeInfo(m_BadgePlace, m_Mem.GetBadgeInfo().ToInt());
			}
			if (m_BadgeInfo != null)
				m_BadgeInfo.BadgeData = m_Mem.GetBadgeInfo();
		}

		private void SetChest(string chestPurchName, bool standChest)
		{
			// With a chest, a standing chest hides the arrow and any other chest shows the green
			// up arrow; without a chest, a member row shows the red down arrow and the instant row
			// shows the up arrow.
			if (!String.IsNullOrEmpty(chestPurchName))
			{
				m_GrChest.SetActive(true);
				m_Chest.sprite = GUIPool.m_Instance.GetLeagueChestIcon(chestPurchName);
				if (standChest)
				{
					HideArrow();
				}
				else
				{
					ShowUpArrow();
				}
			}
			else
			{
				m_GrChest.SetActive(false);
				if (m_Mem != null)
				{
					ShowDownArrow();
				}
				else
				{
					ShowUpArrow();
				}
			}
		}

		private void HideArrow()
		{
			m_GOArrow.SetActive(false);
		}

		private void ShowUpArrow()
		{
			m_GOArrow.SetActive(true);
			m_Arrow.color = GUIColors.GREEN_COLOR;
			m_RTrsArrow.localScale = m_ArrowUp;
		}

		private void ShowDownArrow()
		{
			m_GOArrow.SetActive(true);
			m_Arrow.color = GUIColors.RED_COLOR;
			m_RTrsArrow.localScale = m_ArrowDown;
		}

		private void HidePlayerContent(bool hide)
		{
			// Covers the arrow, position and guild group only; the name and rating stay visible.
			m_Arrow.gameObject.SetActive(!hide);
			m_Position.gameObject.SetActive(!hide);
			m_GrGuild.SetActive(!hide);
		}

		private void OnDisable()
		{
			ReleaseBadge();
		}

		private void ReleaseBadge()
		{
			if (m_BadgeInfo == null)
			{
				return;
			}
			// Clearing the reference makes the next SetBadge fetch a fresh badge.
			PrefabsBuffer.LetPrefabGo(m_BadgeInfo.gameObject, null, false);
			m_BadgeInfo = null;
		}
	}
}
