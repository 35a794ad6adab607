/*
 * Flag-carrying marker built on a movement slowdown. It cannot be removed, dispelled by allies, or
 * carried through teleports. It shows no icon or vortex, keeps the carrier always visible, and
 * tells the arena flag logic when the local player picks up or drops the flag.
 */
using UnityEngine;

public class DebuffFlagCarrier : DebuffSlowdown
{
	public DebuffFlagCarrier (float duration, float slowdownValue) : base (duration, slowdownValue)
	{
		m_BuffType = BuffType.DebuffSlowDownUnbreakable;
		m_ShowIcon = false;
	}

	protected override GameObject GetObjectPrefab ()
	{
		// A null prefab makes DebuffSlowdown.AttachAnimation skip the vortex.
		return null;
	}

	public override bool CanBeDispelledFromFriend ()
	{
		return false;
	}

	public override bool CanTeleportWithThisBuff ()
	{
		return false;
	}

	protected override void AttachAnimation ()
	{
		base.AttachAnimation ();

		// The flag pickup and drop callbacks fire only when the carrier is the local player.
		if (m_Target == GameManager.GetGameManager ().m_MyPlayer)
		{
			ArenaFlag.MyCharTookTheFlag ();
		}
	}

	protected override void DetachAnimation ()
	{
		base.DetachAnimation ();
		if (m_Target == GameManager.GetGameManager ().m_MyPlayer)
		{
			ArenaFlag.MyCharDroppedTheFlag ();
		}
	}

	public override bool CanBeRemoved ()
	{
		return false;
	}

	public override void UpdateBuff (float deltaTime)
	{
		base.UpdateBuff (deltaTime);
		GameMobBase gameMobBase = m_Target as GameMobBase;
		if (gameMobBase != null)
		{
			// Applied on each tick: the carrier stays visible, and the fast-movement cap uses the
			// same value as the velocity slowdown set by the base.
			gameMobBase.MakeAlwaysVisible ();
			gameMobBase.SetFastMovementDebuffValue (m_SlowVal);
		}
	}
}
