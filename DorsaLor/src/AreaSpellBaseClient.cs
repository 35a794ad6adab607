using UnityEngine;

/// <summary>
/// Spell effect shown on clients with its own sounds, which stop when the effect ends.
/// </summary>
public class AreaSpellBaseClient : AreaSpellBase
{
	public AudioSource[] m_Audios;

	protected virtual void StopAudio()
	{
		if (m_Audios == null)
		{
			return;
		}
		for (int i = 0; i < m_Audios.Length; i++)
		{
			if (m_Audios[i] != null)
			{
				m_Audios[i].Stop();
			}
		}
	}

	public override void PrepareToDestroy(SpellTrigger.DestroyType type, ushort instanceId = 0)
	{
		StopAudio();
		base.PrepareToDestroy(type, instanceId);
	}
}
