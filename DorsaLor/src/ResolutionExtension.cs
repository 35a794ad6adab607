using UnityEngine;

public static class ResolutionExtension
{
	/// <summary>
	/// Same width and height; the refresh rate is not compared.
	/// </summary>
	public static bool EqualDimensions(this Resolution resolution, Resolution other)
	{
		return resolution.width == other.width && resolution.height == other.height;
	}
}
