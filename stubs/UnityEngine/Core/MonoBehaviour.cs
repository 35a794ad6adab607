// Stand-in for the Unity engine's MonoBehaviour (the engine can't be had here): only what the game calls.
namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
	}
}
