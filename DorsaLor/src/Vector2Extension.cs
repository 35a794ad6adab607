using UnityEngine;

public static class Vector2Extension
{
	/// <summary>
	/// The direction from this point to the other, in degrees from 0 to 360, counter-clockwise from
	/// the positive x axis.
	/// </summary>
	public static float AngleTo(this Vector2 from, Vector2 to)
	{
		float angle = Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
		return angle < 0 ? angle + 360f : angle;
	}
}
