// Stand-in for the Unity engine's UnityEngine.UI.Text (the engine can't be had here): keeps its text and font
// settings; nothing is drawn.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField]
		protected string m_Text = string.Empty;
		private int m_FontSize = 14;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				// Like the engine, null is kept as an empty string.
				string newText = value ?? string.Empty;
				if (m_Text == newText)
					return;
				m_Text = newText;
				SetVerticesDirty();
			}
		}

		public Font font { get; set; }

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}
	}
}
