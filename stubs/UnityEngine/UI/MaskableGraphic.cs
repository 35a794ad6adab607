// Stand-in for the Unity engine's UnityEngine.UI.MaskableGraphic (the engine can't be had here).
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
