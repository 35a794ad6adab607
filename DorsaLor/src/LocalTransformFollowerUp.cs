/*
 * Also matches the target's up direction, and applies the pose at once in SetParent rather than
 * waiting for LateUpdate.
 */
using UnityEngine;

public class LocalTransformFollowerUp : LocalTransformFollower
{
	public override void SetParent (Transform p)
	{
		base.SetParent (p);
		ApplyPosition ();
	}

	protected override bool ApplyPosition ()
	{
		var res = base.ApplyPosition ();
		if (res)
		{
			m_Transform.up = m_ParentTransform.up;
		}
		return res;
	}
}
