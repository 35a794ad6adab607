// Stand-in for the Unity engine's CanvasGroup (the engine can't be had here): keeps its values, which the
// Selectables under it read, and tells the UI components under it when they change.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		private float m_Alpha = 1f;
		private bool m_Interactable = true;
		private bool m_BlocksRaycasts = true;

		public float alpha
		{
			get { return m_Alpha; }
			set { Change(ref m_Alpha, Mathf.Clamp01(value)); }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { Change(ref m_Interactable, value); }
		}

		public bool blocksRaycasts
		{
			get { return m_BlocksRaycasts; }
			set { Change(ref m_BlocksRaycasts, value); }
		}

		private void Change<T>(ref T field, T value)
		{
			if (Equals(field, value))
				return;
			field = value;
			foreach (UIBehaviour ui in GetComponentsInChildren<UIBehaviour>())
				ui.SendCanvasGroupChanged();
		}
	}
}
