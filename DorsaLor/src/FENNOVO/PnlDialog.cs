/*
 * Hosts one dialogue bubble: ShowDialog places it for a target transform, each allowed update
 * repositions it while shown, and enabling the panel starts with it hidden.
 */
using UnityEngine;

namespace FENNOVO
{
	public class PnlDialog : MonoBehaviour, IUpdateble
	{
		public DialogueBubble m_Dialog;

		private bool m_Started = false;
		private bool m_Visible = false;

		void Start()
		{
			m_Started = true;
		}

		void OnEnable()
		{
			m_Dialog.Hide(true);
			m_Visible = true;
		}

		#region Iupdateble implementation

		public virtual bool isInitialized()
		{
			return m_Started;
		}

		public virtual bool isUpdateAllowed()
		{
			// Also requires GUIManager to allow updating the player's planet GUI.
			return (isInitialized() && m_Visible && GUIManager.CanUpdateMyPlanetGUI());
		}

		public virtual void UpdateObject(float time)
		{
			if (!m_Dialog.m_Hidden)
			{
				m_Dialog.SetPosition();
			}
		}

		#endregion

		public void ShowDialog(ICanParentScale parent, Transform trs, string mess)
		{
			m_Dialog.Show(parent, trs, mess, true);
		}

		public void HideDialog()
		{
			m_Dialog.Hide(true, true);
		}

		public void Hide()
		{
			m_Dialog.Hide(true);
		}

		void OnDisable()
		{
			m_Visible = false;
		}
	}
}
