// Stand-in for the Unity engine's UnityEngine.UI.Slider (the engine can't be had here): the value, kept
// between 0 and 1.
namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[SerializeField]
		private float m_Value;

		public float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp01(value); }
		}
	}
}
