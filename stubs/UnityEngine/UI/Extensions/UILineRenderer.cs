// Stand-in for UILineRenderer of the "Unity UI Extensions" library (not to be had here): keeps its points;
// the line is never drawn.
namespace UnityEngine.UI.Extensions
{
	public class UILineRenderer : MaskableGraphic
	{
		[SerializeField]
		private Vector2[] m_Points = new Vector2[2];

		public Vector2[] Points
		{
			get { return m_Points; }
			set { m_Points = value; }
		}
	}
}
