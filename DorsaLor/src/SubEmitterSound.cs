/*
 * Plays a random clip from m_Clips each frame in which the particle system's live particle count
 * falls below the previous frame's count.
 */
using UnityEngine;

public class SubEmitterSound : VisualAnimation {
	public AudioClip[]	m_Clips;

	private ParticleSystem m_Particles;
	private AudioSource	m_Source;
	private int			m_LastParticlesCount;

    protected override void Awake()
    {
        base.Awake();

		m_Particles = GetComponent<ParticleSystem>();
		m_Source = GetComponent<AudioSource>();
    }	

	void Update()
	{
		// A drop means particles died since the last frame; one clip plays no matter how many
		// died.
		if (m_LastParticlesCount > m_Particles.particleCount)
		{
			int i = Random.Range(0, m_Clips.Length);
			m_Source.PlayOneShot(m_Clips[i]);
		}
		
		m_LastParticlesCount = m_Particles.particleCount;
	}
}
