/*
 * Pooled particle effect made of every ParticleSystem on the object and its children. FitRadius
 * scales it to a requested radius, and Stop halts emission on all of them. Update checks each
 * frame whether any system still has live particles; once Stop has been called and none are alive,
 * the object returns itself to PrefabsBuffer.
 */
using UnityEngine;

namespace DorsaLor
{
    public sealed class ParticleEffectController : MonoBehaviour, IStoppableEffect, IFitSizeEffect
    {
        public float m_defaultRadius = 1f;
        ParticleSystem[] m_mainParticleSystems;
        bool m_shouldStop = false;

        public void Awake()
        {
            m_mainParticleSystems = GetComponentsInChildren<ParticleSystem>();
            m_shouldStop = false;
        }

        public void FitRadius(float radius)
        {
            if (m_mainParticleSystems != null && radius > 0.1f)
            {
                // The scale is the ratio of the requested radius to the prefab's own radius. For
                // example, a default of 1 and a radius of 3 give a scale of 3. A radius of 0.1 or
                // less is ignored.
                float k = radius / m_defaultRadius;
                transform.localScale = Vector3.one * k;
            }
        }

        public void Stop()
        {
            if(m_mainParticleSystems != null)
            {
                foreach (ParticleSystem ps in m_mainParticleSystems)
                {
                    ps.Stop();
                }
                m_shouldStop = true;
            }
            
        }

        public void Update()
        {
            bool isAlive = false;
            foreach(ParticleSystem ps in m_mainParticleSystems)
            {
                // The |= operator lets every system be checked, and the result is true if any one
                // of them is still alive.
                isAlive |= ps.IsAlive();
            }
            if (m_shouldStop && !isAlive)
            {
                // The flag is cleared before the object goes back to the pool, so a reused effect
                // is not released again straight away.
                m_shouldStop = false;
                PrefabsBuffer.LetPrefabGo(gameObject);
            }
        }
    }
}
