using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DorsaLor.Guild;

namespace FENNOVO
{
	/// <summary>
	/// Row of the guild member table: number, name, rank and the experience given this week. A
	/// click opens the member menu (m_OnMemClickClbck).
	/// </summary>
	public class GuildPlayerInfo : MonoBehaviour
	{
		public Text m_Number;
		public Text m_PlayerName;
		public Text m_Rank;
		public Text m_WeeklyExp;
		public Button m_BtnMember;

		[System.NonSerialized]
		public RectTransform m_RTransform;
		[System.NonSerialized]
		public string m_PlayerId;

		public UnityAction<GuildPlayerInfo> m_OnMemClickClbck;

		private void Awake()
		{
			m_RTransform = transform as RectTransform;
			if (m_BtnMember != null) m_BtnMember.onClick.AddListener(MemberClick);
		}

		/// <summary>
		/// Rows are numbered from 1.
		/// </summary>
		public void SetInfo(GuildMemberInfo member, int index)
		{
			m_PlayerId = member.GetId();
			if (m_Number != null) m_Number.text = (index + 1).ToString();
			if (m_PlayerName != null) m_PlayerName.text = member.GetName();
			if (m_Rank != null) m_Rank.text = LocalizationManager.GetRankLocalization(member.GetRank());
			if (m_WeeklyExp != null) m_WeeklyExp.text = member.GetTotalExpInWeek().ToString();
		}

		private void MemberClick()
		{
			if (m_OnMemClickClbck != null) m_OnMemClickClbck(this);
		}
	}
}
