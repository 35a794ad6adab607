/*
 * Minimap marker for a mob, tinting its icon with the team color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class ArenaMapMob : ArenaMapObj
	{
		protected override void SetColorByTag()
		{ 
			m_Ico.color = GUIColors.GetColorByMobTag(m_Tag);
		}

	}
}
