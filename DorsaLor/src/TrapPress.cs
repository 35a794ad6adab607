/*
 * Drives a press whose body slides out along the trap's forward axis and back again in a repeating
 * cycle, with a lethal spell area and a sound for each phase. InitObject caches the Body transform
 * and its start position and creates a SpellArea with half of DistanceToKill as its radius. It
 * also mirrors the animation and trace when m_MaximumDistance is zero or less. UpdateTrap runs the
 * close, wait and open phases from m_Time. After the open phase it calls SyncActivateTrap, whose
 * TrapWasSynchronized override zeroes m_Time and re-enables the animation, so the cycle restarts.
 */
using UnityEngine;
using SimpleJSONExt;

public class TrapPress : DungeonTrap
{
    public float DistanceToKill = 3;
    public float m_MaximumDistance = 7;
    public float m_InitialTime = 0;
    public float m_CloseTime = 1.0f;
    public float m_OpenTime = 3.0f;
    public float m_WaitTime = 0.5f;
    public float m_HitPoint = 5;
    private Vector3 m_InitialPosition;
    private Transform m_BodyTransform;
    private SpellArea m_Spell;

    public AudioClip m_SoundIn;
    public AudioClip m_SoundOut;

    private GameObject m_Animation;
    private AudioSource m_Source;
    private int m_PlayingSound;

    /// <summary>
    /// Starts a clip only when the phase changes, so each sound plays once per phase: 1 selects
    /// m_SoundOut and 0 selects m_SoundIn.
    /// </summary>
    private void PlaySound(int type)
    {
        if (m_PlayingSound == type || m_Source == null)
            return;
        m_PlayingSound = type;

        switch(m_PlayingSound)
        {
            case 0:
                m_Source.clip = m_SoundIn;
                m_Source.Play();
                break;
            case 1:
                m_Source.clip = m_SoundOut;
                m_Source.Play();
                break;
        }
    }

    public override bool InitObject()
    {
        if (!base.InitObject())
            return false;

        // Starting from m_InitialTime shifts this trap's point in its cycle.
        m_Time = m_InitialTime;

        m_BodyTransform = m_Transform.Find("Body");
        // Every phase places the body relative to this cached world position, never relative to
        // the body's current position.
        m_InitialPosition = m_BodyTransform.position;

        m_Spell = new SpellArea(999999, 0, 0);
        m_Spell.m_Parent = this;
        m_Spell.m_Radius = DistanceToKill / 2;

        m_AvailableSpells.Add(m_Spell);

        var trap = m_Transform.Find("Body/Animation");
        if (trap != null)
        {
            m_Animation = trap.gameObject;
            // A distance of zero or less makes the press move backward. The animation's position
            // and yaw, and the trace's scale and z position, are flipped to match.
            if (m_MaximumDistance <= 0)
            {
                //change direction
                trap.localPosition = -trap.localPosition;
                var e = trap.localEulerAngles;
                e.y = -e.y;
                trap.localEulerAngles = e;

                trap = m_Transform.Find("Trace");
                if (trap != null)
                {
                    trap.localScale = -trap.localScale;
                    e = trap.localPosition;
                    e.z = -e.z;
                    trap.localPosition = e;
                }
            }
        }

        m_Source = GetComponent<AudioSource>();

        return true;
    }

    protected override void TrapWasSynchronized()
    {
        base.TrapWasSynchronized();
        m_Time = 0;
        if (m_Animation != null)
        {
            m_Animation.SetActive(true);
        }
    }

    protected override void UpdateTrap(float deltaTime)
    {
        base.UpdateTrap(deltaTime);

        m_Time += deltaTime;

        var time = m_Time;
        // Close phase: the body moves linearly out to m_MaximumDistance, so halfway through
        // m_CloseTime it is at half the distance.
        if (time <= m_CloseTime)
        {
            var t = time / m_CloseTime;
            m_BodyTransform.position = m_InitialPosition + m_Transform.forward * m_MaximumDistance * t;

            PlaySound(1);
        }
        else
        {
            if(m_Animation != null)
            {
                m_Animation.SetActive(false);
            }
            
            // Example with close 1, wait 0.5 and open 3: at m_Time 2.0, 1.0 remains after closing
            // and 0.5 after waiting, so t = 1 - 0.5/3 ≈ 0.83 of the full distance. Between 1.0 and
            // 1.5 the body stays where it is.
            time -= m_CloseTime;
            if (time >= m_WaitTime)
            {
                time -= m_WaitTime;
                if (time <= m_OpenTime)
                {
                    PlaySound(0);
                    var t = 1.0f - time / m_OpenTime;
                    m_BodyTransform.position = m_InitialPosition + m_Transform.forward * m_MaximumDistance * t;
                }
                else
                {
                    // Once the open phase is over (after 4.5 seconds in the example), the cycle
                    // restarts through TrapWasSynchronized.
                    SyncActivateTrap();
                }
            }
        }
    }

    public override void Deserialize(JSONNode json)
    {
        base.Deserialize(json);
        // Restores the position in the cycle from the serialized t value.
        m_Time = json["t"].AsFloat;
    }

    public override void LoadFromSceneLoader(JSONClass node, SceneLoader loader)
    {
        base.LoadFromSceneLoader(node, loader);
        // Short keys: s is the distance to kill, radius the travel distance, and x, y and z the
        // close, open and wait times.
        DistanceToKill = node["s"].AsFloat;
        m_InitialTime = node["time"].AsFloat;
        m_MaximumDistance = node["radius"].AsFloat;
        m_CloseTime = node["x"].AsFloat;
        m_OpenTime = node["y"].AsFloat;
        m_WaitTime = node["z"].AsFloat;
        m_HitPoint = node["hit"].AsFloat;
    }

    public override JSONClass SaveToSceneLoader()
    {
        var topClass = base.SaveToSceneLoader();
        topClass["s"].AsFloat = DistanceToKill;
        topClass["time"].AsFloat = m_InitialTime;
        topClass["radius"].AsFloat = m_MaximumDistance;
        topClass["x"].AsFloat = m_CloseTime;
        topClass["y"].AsFloat = m_OpenTime;
        topClass["z"].AsFloat = m_WaitTime;
        topClass["hit"].AsFloat = m_HitPoint;
        return topClass;
    }
}
