// Stand-in for the Unity engine's Font (the engine can't be had here): a font asset, with no glyphs here.
namespace UnityEngine
{
	public sealed class Font : Object
	{
		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}

		public bool dynamic
		{
			get { return true; }
		}

		public int fontSize
		{
			get { return 0; }
		}
	}
}
