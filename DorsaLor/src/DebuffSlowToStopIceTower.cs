/*
 * Ice-tower variant of the stacking slow with its own vortex attachment.
 */
using UnityEngine;

public class DebuffSlowToStopIceTower : DebuffSlowToStop
{

	public DebuffSlowToStopIceTower ()
	{
	}

	public DebuffSlowToStopIceTower (float slowDuration, float slowVal, float immoDuration) : base (slowDuration, slowVal, immoDuration)
	{

	}

	/// <summary>
	/// Does not call the DebuffSlowToStop version; it builds the frost vortex itself, parents it to
	/// the target and registers it.
	/// </summary>
	protected override void AttachAnimation ()
	{
		vortex = PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.DebuffFrostSlowdown,
			m_Target.m_Transform, m_Parent.GetSkinForSpells ());
		vortex.transform.parent = m_Target.m_Transform;
		m_Target.NewObjectWasAttached (vortex);
	}
}
