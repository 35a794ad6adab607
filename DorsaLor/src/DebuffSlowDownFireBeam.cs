/*
 * Movement slowdown with no icon and no visual prefab.
 */
using UnityEngine;

public class DebuffSlowDownFireBeam : DebuffSlowdown
{
	public DebuffSlowDownFireBeam (float duration, float slowdownValue) : base (duration, slowdownValue)
	{
		m_ShowIcon = false;
	}

	protected override GameObject GetObjectPrefab ()
	{
		// Null makes DebuffSlowdown skip attaching a vortex.
		return null;
	}
}
