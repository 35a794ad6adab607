/*
 * Holds UI references for an arena's image, name, requirement and task texts, and registers with
 * the GUI manager for language-change callbacks on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class ArenaInfo : MonoBehaviour, ILocalizable
	{
		public void Localize()
		{
		}

		public void SetInfo()
		{
		}

		private void Awake()
		{
			GUIManager.m_Instance.SubscribeToLocalChange(this);
			// Localizes once right away, because registering only covers later language changes.
			Localize();
		}

		public Image m_ArenaImage;

		public Text m_ArenaName;

		public Text m_Requirement;

		public Text m_TaskHeader;

		public Text m_TaskDescription;
	}
}
