/*
 * Shows one scroll reward line: the rarity name, the rarity icon and a count text. SetInfo stores
 * the rarity before calling Localize, which rebuilds the name from it, so calling Localize again
 * later refreshes the label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class RewardScrollInfo : MonoBehaviour, ILocalizable
    {
        public Image m_RarImage;        
        public Text m_RareText;
        public Text m_RareCountText;

		ScrollRarity m_Rarity;

		public void SetInfo(ScrollRarity rarity, string count)
		{
			m_Rarity = rarity;
			Localize();
			m_RareCountText.text = count;
            m_RarImage.sprite = GUIPool.m_Instance.GetScrollIcon(rarity);
        }

        private void Awake()
        {            
        }

		public void Localize()
		{
			m_RareText.text = LocalizationManager.GetScrollRarityLocalization(m_Rarity);
		}
	}
}
