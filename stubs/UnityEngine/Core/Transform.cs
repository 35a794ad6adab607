// Stand-in for the Unity engine's Transform (the engine can't be had here): only what the game calls.
namespace UnityEngine
{
	public partial class Transform : Component
	{
	}
}
