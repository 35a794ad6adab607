/*
 * Info popup that fills its header and description from localization keys, and whose escape button
 * closes it and reopens the previous window.
 */
using UnityEngine.UI;

namespace FENNOVO
{
	/// <summary>
	/// Fixed info popup; exit always returns to the previous window.
	/// </summary>
	public class GUICanvasRatingExplain : GUICanvasFloat
	{
		public CommonButton m_BtnEscape;
		public Text m_Header;
		public Text m_Description;
		
		protected override void Awake()
		{
			// Set before base.Awake runs, as in GUICanvasLeagueUpdate, while GUICanvasPVERating
			// sets its type only after base.Awake.
			m_WType = WindowType.RatingExplain;
			base.Awake();
			m_BtnEscape.onClick.AddListener(OnBtnExit);
		}
		
		public override void Localize()
		{
			m_Header.text = LocalizationManager.GetLocalization("win_re_h");
			m_Description.text = LocalizationManager.GetLocalization("win_re_d");
		}
		
		protected override void OnBtnExit()
		{
			CloseAndOpenPrev(true);
		}
	}
}
