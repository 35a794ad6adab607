/*
 * Caches the ParticleSystems found under this object, each with its main module and start
 * lifetime, so that ChangeLifeTime can later give all of them one constant start lifetime.
 */
using UnityEngine;

public class ParticlesSettingsChange : VisualAnimation
{
    protected struct PSInfo
    {
        public ParticleSystem m_System;
        public ParticleSystem.MainModule m_Module;

        public ParticleSystem.MinMaxCurve m_LifeTime;
        public int m_MaxParticles;
        public float m_EmmisionRate;
    }
    protected PSInfo[] m_Particles;
    protected override void Awake()
	{
		base.Awake();

        ParticleSystem[] ps = GetComponentsInChildren<ParticleSystem>();
        // m_Particles stays null when no ParticleSystem is found.
        if(ps != null && ps.Length > 0)
        {
            m_Particles = new PSInfo[ps.Length];
            
            for (int i = 0; i < ps.Length; i++)
            {
                m_Particles[i].m_System = ps[i];

                m_Particles[i].m_Module = ps[i].main;
                m_Particles[i].m_LifeTime = m_Particles[i].m_Module.startLifetime;
            }
        }
	}

    public void ChangeLifeTime(float lifeTime)
    {
        for (int i = 0; i < m_Particles.Length; i++)
        {

            // The curve is a copied struct, so the new value reaches the system only after it is
            // assigned back through the cached main module.
            m_Particles[i].m_LifeTime.constant = lifeTime;
            m_Particles[i].m_Module.startLifetime = m_Particles[i].m_LifeTime;
        }
    }
}
