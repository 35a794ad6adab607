/*
 * Displays one row of the guild PVP rating from a JSON entry: position, guild name, logo, level,
 * member count against the maximum for that level, guild type text and score. The local player's
 * guild is highlighted. Clicking raises m_OnSelect with the row, so the handler can read GuildId,
 * GuildName and GuildType. Positions from 1 to m_SpecialPositions.Length light up a matching
 * marker.
 */
using System;
using SimpleJSONExt;
using DorsaLor.Guild;
using DorsaLor.Info;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	[RequireComponent(typeof(Button))]
	public sealed class PVPGuildInfo : MonoBehaviour, IParseJson
	{
		public Image m_Backgroud;
		public Text m_Place;
		public Image m_GuildLogo;
		public Text m_GuildLevel;
		public Text m_GuildName;
		public Text m_Size;
		public Text m_InviteType;
		public Text m_Score;
		public GameObject[] m_SpecialPositions;

		private string m_GuildId;
		private string m_GuildTitle;
		private GuildApi.GuildType m_GuildType;

		public Action<PVPGuildInfo> m_OnSelect;

		public string GuildId
		{
			get { return m_GuildId; }
		}

		public string GuildName
		{
			get { return m_GuildTitle; }
		}

		public GuildApi.GuildType GuildType
		{
			get { return m_GuildType; }
		}

		private void Awake()
		{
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

		public void ParseJson(JSONClass json)
		{
			var position = json["pos"].AsInt;
			m_GuildId = (string)json["id"];
			m_GuildType = (GuildApi.GuildType)json["guildType"].AsInt;
			m_Place.text = position.ToString();
			
			m_GuildTitle = (string)json["guildName"];
			m_GuildName.text = m_GuildTitle;
			
			m_GuildLogo.sprite = GUIManager.GetGuildIcon(m_GuildId).sprite;
			
			var level = json["l"].AsInt;
			m_GuildLevel.text = level.ToString();

			var amount = json["count"].AsInt;
			// The maximum depends on the guild level; 12 members against a maximum of 20 shows as
			// "12/20".
			var maxAmount = CommonParameters.GetGuildsInfo().GetCommonInfo().GetMaxMembersCount(level);
			
			m_Size.text = StringBuffer.GetConcatString(amount.ToString(), "/", maxAmount.ToString());

			// Highlighted only when the local player has a guild with exactly this id.
			if (GUIManager.m_MyGameManager.m_LandLord.Guild != null && string.Equals(m_GuildId, GUIManager.m_MyGameManager.m_LandLord.Guild.GetGuildId()))
			{
				m_Backgroud.color = GUIColors.LG_MYSELF;
			}
			else 
			{
				m_Backgroud.color = GUIColors.LG_OTHER;
			}
			
			m_InviteType.text = LocalizationManager.GetGuildTypeLocalization(m_GuildType);
			
			m_Score.text = (string)json["score"];
			
			ActivateSpecialPositionMarker(position);
		}

		public void ParseJson(JSONArray array)
		{
			
		}

		private void ActivateSpecialPositionMarker(int place)
		{
			for (int i = 0; i < m_SpecialPositions.Length; i++)
			{
				// Place 1 activates element 0; place 0 or a place beyond the array length turns
				// all markers off.
				m_SpecialPositions[i].SetActive(i == place - 1);
			}
		}
	}
}
