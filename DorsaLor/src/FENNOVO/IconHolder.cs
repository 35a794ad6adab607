using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	/// <summary>
	/// A single icon (mail attachment, spell charge type).
	/// </summary>
	public class IconHolder : MonoBehaviour
	{
		public Image m_Icon;

		private RectTransform _RTransform;
		public RectTransform m_RTransform
		{
			get
			{
				if (_RTransform == null)
				{
					_RTransform = transform as RectTransform;
				}
				return _RTransform;
			}
			set
			{
				_RTransform = value;
			}
		}

		/// <summary>
		/// A null sprite hides the icon.
		/// </summary>
		public void SetIcon(Sprite sprite)
		{
			if (m_Icon == null) return;

			m_Icon.sprite = sprite;
			m_Icon.enabled = sprite != null;
		}
	}
}
