using UnityEngine;

/// <summary>
/// Plays a sound each time the object is enabled, at a pitch picked at random between m_MinPitch
/// and m_MaxPitch.
/// </summary>
public class PitchRandomizer : MonoBehaviour
{
	public float m_MinPitch = 0.9f;

	public float m_MaxPitch = 1.1f;

	protected virtual void OnEnable()
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source != null)
		{
			source.pitch = Random.Range(m_MinPitch, m_MaxPitch);
		}
		PlaySound();
	}

	protected virtual void PlaySound()
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source != null)
		{
			source.Play();
		}
	}
}
