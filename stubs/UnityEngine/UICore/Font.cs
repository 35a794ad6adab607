// Stand-in for the Unity engine's Font (the engine can't be had here): a Text's font; there are no glyphs.
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
