/*
 * Displays one row of the PVE rating list from a JSON entry, or serves as the empty spacer row
 * between the top list and the player's own history. ParseJson reads pos, id, name, the guild
 * fields, rating and the plogo badge, and keeps the ids and names for the select handler. SetSpace
 * hides every child and blocks clicks. The array overload does nothing.
 */
using System;
using SimpleJSONExt;
using DorsaLor.Guild;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
	[RequireComponent(typeof(Button))]
	public sealed class PVEPlayerInfo : MonoBehaviour, IParseJson
	{
		public Image m_Background;
		public Text m_Place;
		public Text m_PlayerName;
		
		public GameObject m_GuildGroup;
		public Text m_NameInGuild;
		public Text m_GuildName;
		public Image m_GuildLogo;
		
		public Text m_Score;
		public RectTransform m_BadgePlace;

		private string m_PlayerId;
		private string m_GuildId;
		private GuildApi.GuildType m_GuildType;
		private string m_PlayerName_;
		private string m_GuildName_;
		private bool m_isSpace;
		private PlayerBadgeInfo m_BadgeInfo;
		
		public Action<PVEPlayerInfo> m_OnSelect;

		public string PlayerId
		{
			get { return m_PlayerId; }
		}

		public string GuildId
		{
			get { return m_GuildId; }
		}

		public GuildApi.GuildType GuildType
		{
			get { return m_GuildType; }
		}

		public string GuildName
		{
			get { return m_GuildName_; }
		}

		public string PlayerName
		{
			get { return m_PlayerName_; }
		}

		private void Awake()
		{
			var selfBtn = GetComponent<Button>();
			selfBtn.onClick.AddListener(OnClick);
		}

		private void OnClick()
		{
			// Spacer rows never raise the select event.
			if (m_OnSelect != null && !m_isSpace)
			{
				m_OnSelect.Invoke(this);
			}
		}

		public void ParseJson(JSONClass json)
		{
			// Clears spacer state left on a recycled cell; this also makes the background
			// transparent, and the background is set again further down.
			SetSpace(false);
			var position = json["pos"].AsInt;
			m_PlayerId = (string)json["id"];
			m_Place.text = position.ToString();
			m_PlayerName_ = (string)json["name"];
			m_PlayerName.text = m_PlayerName_;
			m_NameInGuild.text = m_PlayerName.text;
			
			// A missing guildId or a value of 0 counts as no guild, and then only the plain name
			// label is shown.
			if (!json.ContainsKey("guildId") || json["guildId"].AsInt == 0)
			{
				m_GuildGroup.SetActive(false);
				m_PlayerName.gameObject.SetActive(true);
				m_GuildId = String.Empty;
			}
			else
			{
				m_GuildGroup.SetActive(true);
				m_PlayerName.gameObject.SetActive(false);
				m_GuildId = (string)json["guildId"];
				m_GuildType = (GuildApi.GuildType)json["guildType"].AsInt;
				m_GuildName_ = (string)json["guildName"];
				m_GuildName.text = m_GuildName_;
				m_GuildLogo.sprite = GUIManager.GetGuildIcon(m_GuildId).sprite;
			}
			
			// Highlights the local player's row using an exact string comparison of the ids.
			m_Background.color = string.Equals(m_PlayerId, GUIManager.m_MyGameManager.m_LandLord.PlayerId) ? GUIColors.LG_MYSELF : GUIColors.LG_OTHER;
			m_Score.text = (string)json["rating"];
			var badge = json["plogo"].AsInt;
			// Creates the badge when it is absent or its place has no child; otherwise it reuses
			// the badge and sets the new value.
			if (m_BadgeInfo == null || m_BadgePlace.childCount == 0)
			{
				m_BadgeInfo = PlayerBadgeInfo.GetAndSetupPlayerBadgeInfo(m_BadgePlace, badge);
			}
			if (m_BadgeInfo != null)
				m_BadgeInfo.SetBadgeFromInt(badge);
		}

		public void ParseJson(JSONArray array)
		{
			
		}

		public void SetSpace(bool space)
		{
			// Toggles every direct child, so the row shows nothing while it is a spacer.
			for (int i = 0; i < transform.childCount; i++)
			{
				var child = transform.GetChild(i);
				child.gameObject.SetActive(!space);
			}

			m_isSpace = space;
			
			// Runs for both values, so a caller leaving spacer mode must set the background colour
			// again.
			m_Background.color = new Color(0,0,0,0);
		}
	}
}
