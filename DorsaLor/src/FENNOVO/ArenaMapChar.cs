/*
 * Minimap marker for a hero: the background takes the team color and the icon shows the hero
 * type's sprite.
 */
using UnityEngine;
using UnityEngine.UI;
namespace FENNOVO
{
	public class ArenaMapChar : ArenaMapObj
	{
		private HeroType m_HType;

        protected override void SetColorByTag()
        {
            m_Back.color = GUIColors.GetColorByMobTag(m_Tag);
        }

		public void SetChar(HeroType htype)
		{
			m_HType = htype;

			m_Ico.sprite = GUIPool.m_Instance.GetArenaMapCharIcon(htype);
		}

    }
}
