/*
 * Leaves audio running when stopped and plays the second audio source when the spell is prepared
 * for destruction.
 */
using UnityEngine;

public class KarmaShieldClientSound : AreaSpellBaseClient
{
	protected override void StopAudio ()
	{
	}

	public override void PrepareToDestroy (SpellTrigger.DestroyType type, ushort instanceId = 0)
	{
		m_Audios [1].Play ();
	}
}
