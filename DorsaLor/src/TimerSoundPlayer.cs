/*
 * Plays countdown clips through the AudioSource on the same object, chosen by how many times
 * PlayTimeSound has run since the last enable.
 */
using UnityEngine;

public class TimerSoundPlayer : MonoBehaviour
{
	#region Fields
	public AudioClip m_FinalSound;
	public AudioClip m_Prepare;
	public AudioClip m_Count_3;
	public AudioClip m_Count_2;
	public AudioClip m_Count_1;

	AudioSource m_Source;
	int m_Number;
	#endregion
	#region Methods
	void Awake()
	{
		m_Source = GetComponent<AudioSource> ();
	}

	void OnEnable()
	{
		m_Number = 0;
	}

	void PlayTimeSound()
	{
		// Call 1 plays the prepare clip, call 2 is silent, calls 3 to 5 play 3, 2, 1, and later
		// calls play nothing.
		m_Number++;
		switch (m_Number) 
		{
			case 1:
				m_Source.PlayOneShot (m_Prepare);
				break;

			case 3:
				m_Source.PlayOneShot (m_Count_3);
				break;

			case 4:
				m_Source.PlayOneShot (m_Count_2);
				break;

			case 5:
				m_Source.PlayOneShot (m_Count_1);
				break;
		}
	}

	void PlayFinalSound()
	{
		m_Source.PlayOneShot (m_FinalSound);
	}
	#endregion
}
