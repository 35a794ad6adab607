/*
 * Behaves like DebuffSlowdown and only passes its arguments through.
 */
using UnityEngine;

public class DebuffSlowdownHail : DebuffSlowdown
{
	public DebuffSlowdownHail (float duration, float slowdownValue) : base (duration, slowdownValue)
	{

	}
}
