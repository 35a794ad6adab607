// Stand-in for the Unity engine's UnityEngine.UI.RawImage (the engine can't be had here): keeps its texture and
// uv rectangle; nothing is drawn.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
	}
}
