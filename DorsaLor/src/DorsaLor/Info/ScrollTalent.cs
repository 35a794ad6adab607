namespace DorsaLor.Info
{
	/// <summary> Информация об таланте и свитке. </summary>
	public class ScrollTalent
	{
		private TalentBase m_TalentBase;
		private Scroll m_Scroll;

		/// <summary>
		/// Both are held by reference, so later changes to the scroll show here.
		/// </summary>
		public ScrollTalent(TalentBase talent, Scroll scroll)
		{
			m_TalentBase = talent;
			m_Scroll = scroll;
		}

		/// <summary> Свиток. </summary>
		public Scroll GetScroll()
		{
			return m_Scroll;
		}

		/// <summary> Базовый талант. </summary>
		public TalentBase GetBaseTalent()
		{
			return m_TalentBase;
		}
	}
}
