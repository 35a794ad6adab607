/*
 * Two components that play every AudioSource on their object after a delay; both cache the sources
 * in Awake. SoundPlayer starts each time the object is enabled, using m_Delay;
 * SoundPlayerWithActivation starts only when PlayWithDelay is called.
 */
using System.Collections;
using UnityEngine;

public class SoundPlayer : VisualAnimation
{
    AudioSource[] m_Sources;

    public float m_Delay = 5f;

    protected override void Awake()
    {
        base.Awake();
        m_Sources = GetComponents<AudioSource>();
    }

    void OnEnable()
    {
        // Runs on every enable, so a reused object plays again each time it is switched on.
        StartCoroutine(PlaySound(m_Delay));
    }

    IEnumerator PlaySound(float delay)
    {
        yield return new WaitForSeconds(delay);
        for (int i = 0; i < m_Sources.Length; i++)
        {
            m_Sources[i].Play();
        }
    }
}

public class SoundPlayerWithActivation : VisualAnimation
{
    AudioSource[] m_Sources;

    protected override void Awake()
    {
        base.Awake();
        m_Sources = GetComponents<AudioSource>();
    }

    public void PlayWithDelay(float delay)
    {
        StartCoroutine(PlaySound(delay));
    }

    IEnumerator PlaySound(float delay)
    {
        yield return new WaitForSeconds(delay);
        for (int i = 0; i < m_Sources.Length; i++)
        {
            m_Sources[i].Play();
        }
    }
}
