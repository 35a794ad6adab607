// Stand-in for the Unity engine's UnityEngine.UI.ContentSizeFitter and AspectRatioFitter (the engine can't be had
// here): they keep their settings; nothing is resized.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour
	{
	}

	[RequireComponent(typeof(RectTransform))]
	public class AspectRatioFitter : UIBehaviour
	{
		[SerializeField]
		private float m_AspectRatio = 1f;

		public float aspectRatio
		{
			get { return m_AspectRatio; }
			set { m_AspectRatio = value; }
		}
	}
}
