using UnityEngine;
using DorsaLor.Scripts;

/// <summary>
/// Music of the current scene, played on the object's AudioSource. The last started one is
/// m_Instance, which the static methods act on. The on/off state is the saved music volume.
/// </summary>
public class BackgroundMusic : MonoBehaviour
{
	static BackgroundMusic m_Instance;

	protected AudioSource m_Source;

	protected virtual void Start()
	{
		m_Instance = this;
		m_Source = GetComponent<AudioSource>();
		if (m_Source == null)
			m_Source = gameObject.AddComponent<AudioSource>();
		m_Source.volume = PlayerPrefsHelper.MusicVolume;
	}

	protected virtual void OnDestroy()
	{
		if (m_Instance == this)
			m_Instance = null;
	}

	/// <summary>
	/// stopSounds also stops what plays beside the music (the subclasses' ambient sounds).
	/// </summary>
	protected virtual void StopMusicPrivate(bool stopSounds)
	{
		if (m_Source != null)
			m_Source.Stop();
	}

	public static void StopMusic(bool immediately)
	{
		if (m_Instance != null)
			m_Instance.StopMusicPrivate(immediately);
	}

	public static bool IsMusicOn()
	{
		return PlayerPrefsHelper.MusicVolume > 0;
	}

	public static void ChangeMusicState()
	{
		PlayerPrefsHelper.MusicVolume = IsMusicOn() ? 0 : 1;
		if (m_Instance != null && m_Instance.m_Source != null)
			m_Instance.m_Source.volume = PlayerPrefsHelper.MusicVolume;
	}
}
