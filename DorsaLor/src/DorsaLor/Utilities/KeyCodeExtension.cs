using UnityEngine;

namespace DorsaLor.Utilities
{
	public static class KeyCodeExtension
	{
		/// <summary>
		/// The text shown on a hot key's hex: the digit for the number row keys (Alpha1 gives "1"),
		/// the key's name otherwise.
		/// </summary>
		public static string KeyToCaption(this KeyCode key)
		{
			string name = key.ToString();
			return name.StartsWith("Alpha") ? name.Substring("Alpha".Length) : name;
		}
	}
}
