/*
 * Maps each hero type to a display scale and holds the UI references of a character canvas,
 * including a monologue panel and a button.
 */
using UnityEngine;

namespace FENNOVO
{
	public class GUICanvasNewChar : GUICanvasFloat
	{
		public UnityEngine.UI.Image m_BgName;
		public UnityEngine.UI.Text m_HeroClass;

		public UnityEngine.CanvasGroup m_CanGrMonologue;
		public FENNOVO.GUIMonologue m_Monologue;

		public UnityEngine.UI.ComplexButton m_BtnToLearnt;
		public HeroType m_HeroToShow;
		public Vector2 m_CharScrPos = new Vector2(.5f, .25f);

		public float m_CurrSize = 1f;
		const float c_DestructionSize = .9f;
		const float c_MonkSize = .7f;
		const float c_NinjaSize = .6f;
		const float c_MageSize = .6f;
		const float c_FrostSize = .6f;
		const float c_ArcherSize = .6f;
		const float C_ElectricSize = .7f;
		
		/// <summary>
		/// Returns the scale constant for the hero, for example 0.7 for Monk and 0.6 for Ninja. Any
		/// value without a case gets 1.
		/// </summary>
		public static float GetHeroScale(HeroType ht)
		{
			switch (ht)
			{
				case HeroType.Destruction:
					return c_DestructionSize;
				case HeroType.Monk:
					return c_MonkSize;
				case HeroType.Ninja:
					return c_NinjaSize;
				case HeroType.Mage:
					return c_MageSize;
				case HeroType.Frost:
					return c_FrostSize;
				case HeroType.Archer:
					return c_ArcherSize;
				case HeroType.Electric:
					return C_ElectricSize;
				default:
					return 1f;
			}
		}
	}
}
