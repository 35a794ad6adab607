/*
 * Moves the gun along an arc from above the caster to its placed position, then triggers its
 * turn-on animation, and passes fire and disappear triggers to the child Animator. LaunchAnimation
 * sets the flight time to InitialIdleTime minus OpenAnimationTime, which leaves one second for
 * opening before the first shot.
 */
using UnityEngine;

public class ElectricParabolicAnimator : VisualAnimation
{
    public GameObject m_Effects;
    private Animator m_Animator;
    private const float OpenAnimationTime = 1.0f;

    private Vector3 m_Start;
    private Vector3 m_UpVector;
    private float m_VecticalVelocity;
    private Vector3 m_HorizontalVelocity;
    private float m_Gravity;
    protected float m_TotalTime = -1.0f;
    protected float m_CurrentTime;
    private Vector3 m_FinishPoint;
    private bool m_Flying;

    public void LaunchAnimation(SpellElectricGun spell)
    {
        // The flight starts 1.5 units above the caster along its up axis and lands at the gun's
        // current position.
        Init(spell.m_Parent.GetLocalPosition() + spell.m_Parent.m_Transform.up * 1.5f,
            m_Transform.localPosition, m_Transform.up, spell.InitialIdleTime - OpenAnimationTime, 4);
    }

    protected override void Awake()
    {
        base.Awake();
        m_Animator = GetComponentInChildren<Animator>();
    }

    private void Init(Vector3 startP, Vector3 finishP, Vector3 up, float time, float gravityScale = 1.0f)
    {
        m_CurrentTime = 0;
        m_Start = startP;
        m_UpVector = up;
        m_Gravity = 10.0f * gravityScale;
        // A vertical speed of g*t/2 brings the arc back to the straight line exactly at t. With
        // gravityScale 4 (g = 40) and t = 2 the speed is 40, and the peak at time 1 lies 20 units
        // above the line.
        m_VecticalVelocity = m_Gravity * time / 2.0f;

        Vector3 virtualStraightLine = finishP - startP;
        // Horizontal motion covers the straight line evenly over the flight time.
        m_HorizontalVelocity = virtualStraightLine / time;

        m_FinishPoint = finishP;

        m_TotalTime = time;

        m_Transform.localPosition = m_Start;
        m_Flying = true;
        m_Effects.SetActive(true);
    }

    public void Disappear()
    {
        m_Animator.SetTrigger(MobAnimation.Animation_Disappear);
    }

    public void PlayShoot()
    {
        m_Animator.SetTrigger(MobAnimation.Animation_Fire);
    }

    protected void Update()
    {
        if (m_Flying)
        {
            m_CurrentTime += UnnyNet.m_LastDeltaTime;
            // At the end the gun snaps exactly to the finish point, hides the flight effects and
            // triggers turn-on.
            if (m_TotalTime > 0 && m_CurrentTime >= m_TotalTime)
            {
                m_Transform.localPosition = m_FinishPoint;
                m_Flying = false;

                m_Effects.SetActive(false);
                m_Animator.SetTrigger(MobAnimation.Animation_TurnOn);
            }
            else
            {
                m_Transform.localPosition = m_Start +
                                            m_HorizontalVelocity * m_CurrentTime +
                                            (m_VecticalVelocity - m_Gravity * m_CurrentTime / 2.0f) * m_CurrentTime * m_UpVector;
            }
        }
    }
}
