/*
 * Plays randomly chosen music tracks separated by random pauses over an optional looping ambient
 * clip, extending BackgroundMusic and its m_Source. Start sets the first countdown, Update counts
 * m_PauseLeft down each frame and picks a new track at zero, and StopMusicPrivate pushes the
 * countdown out of reach.
 */
using UnityEngine;
using DorsaLor.Scripts;

public class PlanetBackgroundMusic : BackgroundMusic
{
    public AudioClip[] m_BackgroundClips;
    public AudioClip m_BackgroundAmbient;

    /// <summary>
    /// Volume of the ambient loop only.
    /// </summary>
    public float m_SoundsVolume = 0.1f;

    public int m_MinPauseBetweenMusic;
    public int m_MaxPauseBetweenMusic;

    float m_PauseLeft;

    protected AudioSource m_AmbSource;

    void ApplyRandomMusicAndPlay()
    {
        // m_BackgroundClips must hold at least one clip.
        m_Source.clip = m_BackgroundClips[Random.Range(0, m_BackgroundClips.Length)];
        m_Source.Play();
        // The next pick comes after the whole clip plus a pause. The int overload of Random.Range
        // excludes its maximum, so min 10 and max 20 on a 120-second clip give 130 to 139 seconds.
        m_PauseLeft = m_Source.clip.length + Random.Range(m_MinPauseBetweenMusic, m_MaxPauseBetweenMusic);
    }

    protected override void StopMusicPrivate(bool stopSounds)
    {
        base.StopMusicPrivate(stopSounds);
        if (m_AmbSource != null)
        {
            if (stopSounds)
            {
                m_AmbSource.Stop();
            }
            else if (!m_AmbSource.isPlaying)
            {
                m_AmbSource.Play();
            }
        }
        // float.MaxValue minus frame times never reaches zero, so no new track starts after a
        // stop. With stopSounds false the ambient loop keeps playing, or is resumed.
        m_PauseLeft = float.MaxValue;
    }

    protected override void Start()
    {
        base.Start();
        m_PauseLeft = Random.Range(m_MinPauseBetweenMusic, m_MaxPauseBetweenMusic);
        if (m_BackgroundAmbient != null)
        {
            m_AmbSource = gameObject.AddComponent<AudioSource>();
            m_AmbSource.spatialBlend = 0;
            m_AmbSource.clip = m_BackgroundAmbient;
            m_AmbSource.loop = true;
            m_AmbSource.volume = m_SoundsVolume;
            m_AmbSource.Play();
        }
    }

    void Update()
    {
        m_PauseLeft -= Time.deltaTime;
        if (m_PauseLeft <= 0)
        {
            ApplyRandomMusicAndPlay();
        }
    }
}
