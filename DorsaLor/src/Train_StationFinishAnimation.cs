/*
 * Flies one rocket from a launch point to a target along a cubic Bezier curve and pulses a
 * team-coloured glow while it is armed. PrepareAnimationToLaunchRocket stores the target, the
 * control points and an absolute explosion time. LaunchRocket then spawns the rocket and sets its
 * flight time so it arrives by that deadline. Update moves the rocket each frame, and
 * ExplodeRocket swaps it for an explosion effect and returns it to the prefab buffer.
 */
using UnityEngine;

public class Train_StationFinishAnimation : VisualAnimation {
    public Transform m_LaunchPoint;
    public Renderer m_FlashLight; 
    private const string Train_Rocket = "Train_Rocket";
    /// <summary>
    /// Extra seconds added to the explosion deadline on top of the requested flight time.
    /// </summary>
    private const float m_AdditionalTimeForLatency = 0.2f;
    private GameObject m_Rocket;
    private Transform m_RocketTrm;
    private Vector3 m_Launch;
    private Vector3 m_Middle1;
    private Vector3 m_Middle2;
    private Vector3 m_Destination;
    private float m_TimeToExplode;
    private float m_Time;
    private float m_FlyingTime;
    private Animator m_Animator;
    private Material m_FlashLightMat;
    private float m_FlashLightTime;
    private bool m_AnimateFlashLight;
    private Color m_FlashLightColor;
    private AudioSource m_AudioSource;
    protected override void Awake()
    {
        base.Awake();
        m_Animator = GetComponent<Animator>();
        m_FlashLightMat = m_FlashLight.material;
        m_AudioSource = GetComponent<AudioSource>();
    }

	void LaunchRocket()
	{
		m_Rocket = PrefabManager.GetBuildingPrefab(Train_Rocket);
		m_RocketTrm = m_Rocket.transform;
		m_RocketTrm.parent = m_LaunchPoint;
		m_RocketTrm.localPosition = Vector3.zero;
		m_RocketTrm.localRotation = Quaternion.identity;
		m_RocketTrm.localScale = Vector3.one;
		// Parenting to the launch point and then unparenting leaves the rocket at the launch
		// point's world pose, so the local position read next is in world space.
		m_RocketTrm.parent = null;
		m_Launch = m_RocketTrm.localPosition;
		m_Time = 0f;
		// Reads the deadline set by PrepareAnimationToLaunchRocket, so it must run after that
		// call; e.g. a deadline of 12.2 at realtime 10.0 gives a 2.2 second flight.
		m_FlyingTime = m_TimeToExplode - UnnyNet.m_LastRealtime;
	}

	public void PrepareAnimationToLaunchRocket(Vector3 middlePoint, Vector3 point, float time, BaseObject.MobTag teamOwner)
	{
		m_Destination = point;
		m_Middle1 = (middlePoint + m_Launch) / 2;
		// Each control point sits halfway across between one end and the apex but at the apex
		// height, which flattens the top of the arc.
		m_Middle1.y = middlePoint.y;
		m_Middle2 = (middlePoint + m_Destination) / 2;
		m_Middle2.y = middlePoint.y;
		// e.g. realtime 10, time 2 gives a deadline of 12.2.
		m_TimeToExplode = UnnyNet.m_LastRealtime + time + m_AdditionalTimeForLatency;
		m_Animator.SetTrigger(MobAnimation.Animation_Appear);
		// Half the team colour is the peak glow brightness.
		m_FlashLightColor = PrefabManager.GetColorFromTag(teamOwner) / 2; 
		m_FlashLightTime = 0f;
		m_AnimateFlashLight = true;
        m_AudioSource.Play();
	}

	public void ExplodeRocket()
	{
        if (m_Rocket != null)
        {
            GameObject explosion = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.MortarExplosion);
            Transform rTrm = explosion.transform;
            rTrm.localPosition = m_RocketTrm.localPosition;
            rTrm.LookAt(CameraTracker.m_CameraTrm);
            PrefabsBuffer.LetPrefabGo(m_Rocket);
            m_Rocket = null;
            m_FlashLightMat.SetColor(PrefabManager.GlowColor,Color.black);
        }
        m_AnimateFlashLight = false;
    }

    private void Update()
    {
        if(m_Rocket != null)
        {
            m_Time += UnnyNet.m_LastDeltaTime;
            // val runs from 0 toward 1 over the flight and is not clamped.
            float val = m_Time / m_FlyingTime;
            m_RocketTrm.localPosition = SunnyFunctions.GetBeziePoint(m_Launch, m_Middle1, m_Middle2, m_Destination, val);
            // Direction comes from a point 0.01 further along the curve; blending by val turns the
            // nose harder toward that tangent as the flight goes on.
            Vector3 vec = SunnyFunctions.GetBeziePoint(m_Launch, m_Middle1, m_Middle2, m_Destination, val + 0.01f) - m_RocketTrm.localPosition;
            m_RocketTrm.forward = Vector3.Lerp(m_RocketTrm.forward, vec, val);
        }
        if(m_AnimateFlashLight)
        {
            m_FlashLightTime += UnnyNet.m_LastDeltaTime;
            // Abs of sin(t * pi / 2) pulses the glow from zero to full and back every 2 seconds.
            Color col = m_FlashLightColor * Mathf.Abs(Mathf.Sin(m_FlashLightTime * Mathf.PI / 2));
            m_FlashLightMat.SetColor(PrefabManager.GlowColor, col);
        }
    }
}
