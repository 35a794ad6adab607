// Stand-in for the Unity engine's Object (the engine can't be had here): only what the game calls.
namespace UnityEngine
{
	public partial class Object
	{
	}
}
