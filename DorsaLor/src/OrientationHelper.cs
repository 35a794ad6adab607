/*
 * Returns right and forward axes that are perpendicular to the given up vector. A seed pair is
 * picked by checking whether y, then z, reaches 0.5 in size, else by the sign of x. Two cross
 * products then fit both axes to up.
 */
using UnityEngine;

public static class OrientationHelper
{
	public static void CalculateOrientation(Vector3 up, out Vector3 right, out Vector3 forward)
	{
		if (Mathf.Abs(up.y) >= 0.5f)
		{
			if (up.y > 0f)
			{
				right = Vector3.right;
				forward = Vector3.forward;
			}
			else
			{
				right = Vector3.forward;
				forward = Vector3.right;
			}
			// Almost vertical up vectors keep the seed axes as they are and skip the cross
			// products.
			if (Mathf.Abs(up.y) >= 0.99f)
			{
				return;
			}
		}
		else if (Mathf.Abs(up.z) >= 0.5f)
		{
			if (up.z > 0f)
			{
				right = Vector3.up;
				forward = Vector3.right;
			}
			else
			{
				right = Vector3.right;
				forward = Vector3.up;
			}
		}
		else if (up.x > 0f)
		{
			right = Vector3.forward;
			forward = Vector3.up;
		}
		else
		{
			right = Vector3.up;
			forward = Vector3.forward;
		}
		right = Vector3.Cross(up, forward).normalized;
		forward = Vector3.Cross(right, up).normalized;
	}
}
