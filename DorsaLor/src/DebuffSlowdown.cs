/*
 * Fixed-strength movement slow. Each tick it sets the target's velocity debuff to m_SlowVal
 * without scaling by stacks. The vortex comes from GetObjectPrefab, so subclasses can change the
 * visual or return null to show none.
 */
using UnityEngine;

public class DebuffSlowdown : AbstractDebuffValueChange
{
	GameObject vortex;

	public DebuffSlowdown (float duration, float slowdownValue) : base (duration, slowdownValue)
	{
	}

	public override void UpdateBuff (float deltaTime)
	{
		base.UpdateBuff (deltaTime);

		GameMobBase gameMobBase = m_Target as GameMobBase;
		if (gameMobBase != null)
		{
			gameMobBase.SetVelocityDebuffValue (m_SlowVal);
		}
	}

	protected override GameObject GetObjectPrefab ()
	{
		return PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.DebuffFrostSlowdown,
			m_Target.m_Transform,
			m_Parent.GetSkinForSpells ());
	}

	protected override void AttachAnimation ()
	{
		// No visual is created without a caster, because the prefab uses the caster's skin.
		if (m_Parent != null)
		{
			vortex = GetObjectPrefab ();
			// Null prefab is allowed, and it leaves no visual attached.
			if (vortex != null)
			{
				vortex.transform.parent = m_Target.m_Transform;
				m_Target.NewObjectWasAttached (vortex);
			}
		}
	}

	protected override void DetachAnimation ()
	{
		base.DetachAnimation ();
		if (vortex != null)
		{
			m_Target.RemoveAttachedObject (vortex);
			PrefabsBuffer.LetPrefabGo (vortex);
		}
	}
}
