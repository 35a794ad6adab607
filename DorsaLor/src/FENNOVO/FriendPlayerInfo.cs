/*
 * Fills one list row from a FriendData and hands clicks back to its owner. Awake wires the three
 * buttons once, and SetData can be called again on the same row, since it resets every label, mark
 * and guild field each time. Each callback passes the row itself, so the owner reads PlayerID,
 * m_GuildId and m_GuildType from it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DorsaLor;
using DorsaLor.Info;

namespace FENNOVO
{
	/// <summary>
	/// Row of a friend or a friend request: number, name, guild and online mark. A click on the row
	/// opens the member menu (m_OnMemClickClbck) and selects the player (OnSelect); a request's
	/// accept and decline buttons tell m_OnAcceptClbck and m_OnDeclineClbck.
	/// </summary>
	public class FriendPlayerInfo : MonoBehaviour, IPlayerInfo
	{
		/// <summary>
		/// Decides which parts of the row SetData shows: a request gets the request mark and the
		/// accept and decline buttons, a friend gets the online mark.
		/// </summary>
		public enum Type
		{
			Friend,
			Request
		}

		public Text m_Number;
		public Text m_PlayerName;
		public Text m_GuildName;
		public Image m_GuildIcon;
		public GameObject m_Online;
		public GameObject m_Request;
		public Button m_BtnMember;
		public Button m_BtnAccept;
		public Button m_BtnDecline;

		[System.NonSerialized]
		public RectTransform m_RTransform;
		[System.NonSerialized]
		public string m_GuildId;
		[System.NonSerialized]
		public DorsaLor.Guild.GuildApi.GuildType m_GuildType;

		public UnityAction<FriendPlayerInfo> m_OnMemClickClbck;
		public UnityAction<FriendPlayerInfo> m_OnAcceptClbck;
		public UnityAction<FriendPlayerInfo> m_OnDeclineClbck;

		private string m_PlayerId;
		private Type m_Type;

		public string PlayerID
		{
			get { return m_PlayerId; }
		}

		/// <summary>
		/// Receives the player's id after m_OnMemClickClbck has run.
		/// </summary>
		public UnityAction<string> OnSelect { get; set; }

		private void Awake()
		{
			m_RTransform = transform as RectTransform;
			// Added only here, so refilling a row through SetData never stacks listeners.
			if (m_BtnMember != null) m_BtnMember.onClick.AddListener(MemberClick);
			if (m_BtnAccept != null) m_BtnAccept.onClick.AddListener(AcceptClick);
			if (m_BtnDecline != null) m_BtnDecline.onClick.AddListener(DeclineClick);
		}

		/// <summary>
		/// Number 0 shows no number (requests are not numbered).
		/// </summary>
		public void SetData(int number, FriendData data, Type type)
		{
			m_Type = type;
			m_PlayerId = data.m_Id;

			if (m_Number != null) m_Number.text = number > 0 ? number.ToString() : string.Empty;
			if (m_Request != null) m_Request.SetActive(type == Type.Request);
			if (m_BtnAccept != null) m_BtnAccept.gameObject.SetActive(type == Type.Request);
			if (m_BtnDecline != null) m_BtnDecline.gameObject.SetActive(type == Type.Request);
			// A request never shows the online mark, even when that player is online.
			if (m_Online != null) m_Online.SetActive(type == Type.Friend && FriendData.IsFriendOnline(data.m_Id));

			// Without full info the name stays empty and the row is treated as having no guild.
			FriendInfo.FullInfo full = (data.m_Info != null && data.m_Info.HasFullInfo()) ? data.m_Info.GetFullInfo() : null;
			if (m_PlayerName != null) m_PlayerName.text = full != null ? full.GetName() : string.Empty;

			RequesterGuildInfo guild = (full != null && full.HasGuild()) ? full.GetGuildInfo() : null;
			m_GuildId = guild != null ? guild.GetId() : string.Empty;
			// With no guild the type falls back to the enum's default value.
			m_GuildType = guild != null ? guild.GetGuildType() : default(DorsaLor.Guild.GuildApi.GuildType);
			if (m_GuildName != null) m_GuildName.text = guild != null ? guild.GetName() : string.Empty;
			if (m_GuildIcon != null)
			{
				m_GuildIcon.enabled = guild != null;
				// The icon is looked up by guild id and its sprite is copied.
				if (guild != null) m_GuildIcon.sprite = GUIManager.GetGuildIcon(m_GuildId).sprite;
			}
		}

		private void MemberClick()
		{
			if (m_OnMemClickClbck != null) m_OnMemClickClbck(this);
			if (OnSelect != null) OnSelect(m_PlayerId);
		}

		private void AcceptClick()
		{
			if (m_OnAcceptClbck != null) m_OnAcceptClbck(this);
		}

		private void DeclineClick()
		{
			if (m_OnDeclineClbck != null) m_OnDeclineClbck(this);
		}
	}
}
