// Stand-in for the Unity engine's UnityEngine.UI.LayoutElement (the engine can't be had here): keeps its sizes.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		[SerializeField]
		private float m_MinWidth = -1f;

		public virtual float minWidth
		{
			get { return m_MinWidth; }
			set { m_MinWidth = value; }
		}
	}
}
