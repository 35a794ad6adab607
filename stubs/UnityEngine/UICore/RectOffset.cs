// Stand-in for the Unity engine's RectOffset (the engine can't be had here): the padding of a layout group.
namespace UnityEngine
{
	public class RectOffset
	{
		public int bottom { get; set; }
	}
}
