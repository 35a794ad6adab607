using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	/// <summary>
	/// The settings' leave/exit button: a text button whose caption tells where it leads.
	/// </summary>
	public class EscapeButton : TextButton
	{
	}
}
