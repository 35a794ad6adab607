// Stand-in for the Unity engine's Canvas (the engine can't be had here): keeps its settings; draws nothing.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public sealed class Canvas : Behaviour
	{
		private float m_ScaleFactor = 1f;

		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;
		public int sortingOrder { get; set; }

		// The place among the drawn canvases; nothing is drawn.
		public int renderOrder
		{
			get { return 0; }
		}

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = value > 0f ? value : 1f; }
		}
	}
}
