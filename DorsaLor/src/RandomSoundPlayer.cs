/*
 * Plays one clip picked at random by weight on the object's AudioSource, adding a source if there
 * is none. With m_Destroy set, it returns the object to PrefabsBuffer once the clip's length has
 * passed. If the object is disabled before that happens, OnDisable asks PrefabsBuffer to take it
 * back instead.
 */
using System.Collections;
using UnityEngine;

public class RandomSoundPlayer : PitchRandomizer
{
    [System.Serializable]
    public class OneSound
    {
        public AudioClip m_Audio;
        public float m_Weight = 1.0f;
    };

    public OneSound[] m_AllSounds;

    public bool m_Destroy = true;
    bool m_Destroying;

    IEnumerator DestroyObject(float time)
    {
        yield return new WaitForSeconds(time);
        // Cleared before the return so that an OnDisable running during it skips the second
        // hand-back.
        m_Destroying = false;
        PrefabsBuffer.LetPrefabGo(gameObject);
    }

    protected override void PlaySound()
    {
        var player = GetComponent<AudioSource>();
        if (player == null)
        {
            player = gameObject.AddComponent<AudioSource>();
        }

        float totalScale = 0.0f;
        for (int i = 0; i < m_AllSounds.Length; i++)
        {
            totalScale += m_AllSounds[i].m_Weight;
        }

        // Scales the weight total by a value in [0,1] and walks the list subtracting weights. With
        // weights 1 and 3 and a value of 0.5, the target is 2; it is 1 after the first entry and
        // -2 after the second, so the second clip plays. A value of 0, or all-zero weights, picks
        // the first entry, and an empty list plays nothing and schedules no return.
        totalScale *= Random.value;
        for (int i = 0; i < m_AllSounds.Length; i++)
        {
            totalScale -= m_AllSounds[i].m_Weight;
            if (totalScale <= 0)
            {
                player.clip = m_AllSounds[i].m_Audio;
                player.Play();

                if (m_Destroy)
                {
                    m_Destroying = true;
                    StartCoroutine(DestroyObject(player.clip.length));
                }
                break;
            }
        }
    }

    void OnDisable()
    {
        // Set only while a timed return is pending.
        if (m_Destroying)
        {
            m_Destroying = false;
            PrefabsBuffer.TryToTakeTheObjectBack(gameObject);
        }
    }
}
