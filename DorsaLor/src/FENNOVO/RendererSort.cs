/*
 * Declares a MonoBehaviour that holds no fields or methods.
 */
using UnityEngine;

namespace FENNOVO
{
public class RendererSort : MonoBehaviour
{
	#region Fields
	#endregion
	#region Methods
	#endregion
}
}
