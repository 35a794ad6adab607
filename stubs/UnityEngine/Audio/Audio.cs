// Stand-in for Unity's audio (UnityEngine.AudioSource, AudioClip, AudioListener, AudioRolloffMode):
// nothing is heard. Values set are kept; a source counts as playing from Play until Stop, or until its
// clip's length has passed when it doesn't loop.
namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear
	}

	public class AudioClip : Object
	{
		// Placeholder clips hold no samples, so their length is 0 unless set.
		public float length { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		private bool m_Playing;
		private float m_PlayStarted;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public AudioRolloffMode rolloffMode { get; set; }

		public bool isPlaying
		{
			get
			{
				if (m_Playing && !loop && (clip == null || Time.time - m_PlayStarted >= clip.length))
					m_Playing = false;
				return m_Playing;
			}
		}

		public void Play()
		{
			m_Playing = true;
			m_PlayStarted = Time.time;
		}

		public void Stop()
		{
			m_Playing = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
