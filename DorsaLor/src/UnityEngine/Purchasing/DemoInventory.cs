/*
 * A Unity component that logs a message for a fulfilled product ID; only the single ID in its
 * switch is recognized.
 */
using UnityEngine;

namespace UnityEngine.Purchasing
{
    [AddComponentMenu("")]
	public class DemoInventory
		: MonoBehaviour
    {
        public void Fulfill(string productId)
        {
            switch (productId)
            {
                case "100.gold.coins":
                    Debug.Log("You Got Money!");
                    break;
                // Any other ID, null included, falls to the default branch and is logged inside
                // quotes rather than raising an error.
                default:
                    Debug.Log(string.Format("Unrecognized productId \"{0}\"", productId));
                    break;
            }
        }
    }
}
