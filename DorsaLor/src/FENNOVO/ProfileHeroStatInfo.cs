/*
 * Fills a profile row with a hero's icon, taken from the GUIPool instance, and that hero's win
 * count as text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public sealed class ProfileHeroStatInfo : MonoBehaviour
	{
		public Text m_Wins;
		public Image m_HeroIcon;

		public void Setup(HeroType heroType, int wins)
		{
			m_HeroIcon.sprite = GUIPool.m_Instance.GetFHeroIconImage(heroType);

			m_Wins.text = wins.ToString();
		}
	}
}
