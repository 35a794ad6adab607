// Stand-in for the Unity engine's UnityEngine.UI.Image (the engine can't be had here): keeps its sprite and
// fill; nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField]
		private Sprite m_Sprite;
		private float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value)
					return;
				m_Sprite = value;
				SetVerticesDirty();
			}
		}

		/// <summary>
		/// Kept between 0 and 1.
		/// </summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		public bool preserveAspect { get; set; }

		/// <summary>
		/// Sizes the rectangle to the sprite's size in pixels.
		/// </summary>
		public void SetNativeSize()
		{
			if (m_Sprite == null)
				return;
			RectTransform rt = rectTransform;
			if (rt == null)
				return;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = m_Sprite.rect.size;
		}
	}
}
