// Stand-in for the Unity engine's UnityEngine.UI.LayoutRebuilder (the engine can't be had here): nothing is laid
// out, so a rebuild request has nothing to do.
namespace UnityEngine.UI
{
	public class LayoutRebuilder
	{
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
		}
	}
}
