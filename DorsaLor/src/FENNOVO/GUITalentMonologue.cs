/*
 * Adds UI references for a talent view to the message panel: time left, the learn, magic and stone
 * groups, a short description and a price button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class GUITalentMonologue : GUIMonologue
	{
		public GameObject m_GrTimeAndAction;
		public GameObject m_IcoTime;
		public Text m_TimeLeft;
		[Header("Groups")]
		public GameObject m_GrLearn;
		public GameObject m_GrMagic;
		public GameObject m_GrStones;

		[Space(10)]
		public Text m_TalShortDescription;
		public ResourceInfo m_Magic;
		
		public List<ResourceInfo> m_Stones;
		public UnityEngine.UI.CashButton m_BtnPrice;
	}
}
