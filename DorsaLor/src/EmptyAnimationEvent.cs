using UnityEngine;

// This script used by animation as an invisible animation event container. There is no methods row to get when this animation works!
public class EmptyAnimationEvent : MonoBehaviour
{
	/// <summary>
	/// Receiver for animation events of this name so they find a method; the argument is ignored.
	/// </summary>
	public void ActivateAnimation(string prefabName)
	{
		// Do nothing!
	}
}
