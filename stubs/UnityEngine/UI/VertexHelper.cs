// Stand-in for the Unity engine's UnityEngine.UI.VertexHelper (the engine can't be had here): the mesh that a
// Graphic fills; nothing is drawn from it.
namespace UnityEngine.UI
{
	public class VertexHelper
	{
		public void Clear()
		{
		}
	}
}
