using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
	/// <summary>
	/// Row of an achievement: title, description, progress, level, date and reward. The claim
	/// button reports the achievement id (m_OnClaim); it is on only for a complete achievement whose
	/// reward is not taken.
	/// </summary>
	public class AchievementInfo : MonoBehaviour
	{
		public Text m_Title;
		public Text m_Description;
		public Text m_Progress;
		public Image m_ProgressBar;
		public Text m_Level;
		public Text m_Date;
		public Text m_Scores;
		public Text m_Crystals;
		public TextButton m_BtnClaim;

		public UnityAction<int> m_OnClaim;

		private int m_Id;

		private void Awake()
		{
			if (m_BtnClaim != null) m_BtnClaim.m_OnBtnClickClbck += ClaimClick;
		}

		public void Setup(GUICanvasAchievements.AchievementGUIData data)
		{
			m_Id = data.m_Id;

			if (m_Title != null) m_Title.text = data.m_Title;
			if (m_Description != null) m_Description.text = data.m_Description;
			if (m_Date != null) m_Date.text = data.m_Date;
			if (m_Scores != null) m_Scores.text = data.m_Scores.ToString();
			if (m_Crystals != null) m_Crystals.text = data.m_Crystals.ToString();
			// Level as "2/5".
			if (m_Level != null) m_Level.text = StringBuffer.GetConcatString(data.m_Level.ToString(), "/", data.m_MaxLevel.ToString());

			// Without a target (an achievement with no progress) no progress is shown.
			bool hasProgress = data.m_TargetProgress > 0;
			if (m_Progress != null) m_Progress.text = hasProgress ? StringBuffer.GetConcatString(data.m_CurrentProgress.ToString(), "/", data.m_TargetProgress.ToString()) : string.Empty;
			if (m_ProgressBar != null) m_ProgressBar.fillAmount = hasProgress ? (float)data.m_CurrentProgress / data.m_TargetProgress : (data.m_Complete ? 1f : 0f);

			if (m_BtnClaim != null) m_BtnClaim.SwitchButton(!data.m_Complete || data.m_Recieve, true);
		}

		private void ClaimClick(ComplexButton cbtn)
		{
			if (m_OnClaim != null) m_OnClaim(m_Id);
		}
	}
}
