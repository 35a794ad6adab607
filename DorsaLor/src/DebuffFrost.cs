/*
 * Stacking frost slowdown with a vortex visual. Each tick the slow is stacks × value. Burning
 * melts it into the wet debuff held in m_Wet, and electric damage consumes it.
 */
using UnityEngine;

public class DebuffFrost : DebuffBase, IInterfereBurn, IInterfereElectric
{
	protected float m_SlowdownValue;
	/// <summary>
	/// Wet debuff that MeltIce applies when fire melts this frost; it is assigned by outside code.
	/// </summary>
	public DebuffWet m_Wet;

	protected GameObject vortex;

	public DebuffFrost (float duration, float slowVal, int stacks)
	{
		SetDuration (duration);
		m_SlowdownValue = slowVal;
		m_BuffType = BuffType.DebuffSlowDown;
		m_MaxStacksCount = (short)stacks;
		m_IcoType = PrefabUnsorted.IcoFrostBall;
	}

	public override void UpdateBuff (float deltaTime)
	{
		base.UpdateBuff (deltaTime);

		GameMobBase gameMobBase = m_Target as GameMobBase;
		if (gameMobBase != null)
		{
			// Slow scales with stacks. For example, 3 stacks × 0.1 gives a velocity debuff of 0.3.
			gameMobBase.SetVelocityDebuffValue (m_StacksCount * m_SlowdownValue);
		}
	}

	public void MeltIce (BaseObject target)
	{
		m_Wet.ApplyDebuffEffect (target);
	}

	// interface implementation
	public BuffInterfereResult BuffInterfere (bool friend, DebuffBurn debuff)
	{
		// When fire arrives, the frost ends and melts into wet on the target regardless of side,
		// and the burn is not applied.
		StopBuffWithVapeFrost ();
		MeltIce (m_Target);
		return BuffInterfereResult.DontApply;
	}
	public BuffInterfereResult BuffInterfere (bool friend, DebuffElectric debuff)
	{
		// When electricity arrives, it deals its damage through this frost, the frost ends, and
		// the electric debuff itself is not added.
		debuff.MakeDamageToTarget (m_Target);
		StopBuff ();
		return BuffInterfereResult.DontApply;
	}

	public override BuffBase ApplyDebuffEffect (BaseObject target)
	{
		var buffs = target.GetMobBuffs ();
		int buffsCount = buffs.Count;

		bool sameSide = GetGameManager ().IsMyFriend (m_Parent, target);
		bool interfereResult = true;
		// Frost is refused when any IInterfereFrost buff on the target objects. Those handlers run
		// before the side check, so they can act even on allies.
		for (int i = 0; i < buffsCount; i++)
		{
			IInterfereFrost interfereCandidate = buffs [i] as IInterfereFrost;
			if (interfereCandidate != null &&
				interfereCandidate.BuffInterfere (sameSide, this) != BuffInterfereResult.ApplyBuff)
			{
				interfereResult = false;
				break;
			}
		}

		return (interfereResult && !sameSide) ? base.ApplyDebuffEffect (target) : null;
	}

	protected override void AttachAnimation ()
	{
		// Vortex instance uses the caster's spell skin, is parented to the target, and is
		// registered with it so DetachAnimation can unregister and release it.
		vortex = PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.DebuffFrostSlowdown,
			m_Target.m_Transform, m_Parent.GetSkinForSpells ());
		vortex.transform.parent = m_Target.m_Transform;
		m_Target.NewObjectWasAttached (vortex);
	}

	protected override void DetachAnimation ()
	{
		base.DetachAnimation ();
		if (vortex != null)
		{
			m_Target.RemoveAttachedObject (vortex);
			PrefabsBuffer.LetPrefabGo (vortex);
			vortex = null;
		}
	}

	public override string InsertParamsInLocalization (string loc, GamePlayer player)
	{
		// Shown as a whole percentage. For example, 0.25 becomes "25", and any fraction is
		// truncated.
		int val = (int)(m_SlowdownValue * 100);
		loc = loc.Replace ("[effectvalue]", val.ToString ());
		loc = base.InsertParamsInLocalization (loc, player);
		return loc;
	}
}
