/*
 * Launches a mob model on a ballistic arc and removes it: UseModel parents the body under this
 * object, resurrects it into a fly-away pose and attaches an afterburner to its hips; StartFlight
 * picks a seeded horizontal direction, and Update moves the object along the arc, shrinks it after
 * four seconds and releases the model and effect after five.
 */
using UnityEngine;

public class FlyingGoblin : VisualAnimation
{
	private const float Gravity = 10f;
	private const float VecticalVelocity = 25f;
	private const float HorizontalVelocity = 10f;
	
	private const float AnimationTimeBeforeScale = 4f;
	private const float ScaleDuration = 1f;

	private GameObject m_Model;
	private MobAnimation m_Animator;
	private GameObject m_BurnEffect;

	private bool m_Flying;
	private float m_CurrentTime;
	private Vector3 m_HorizontalVelocity;

	private Vector3 m_Start;
	private Vector3 m_VectorUp;

	public void UseModel(GameObject body, MobAnimation mobAnimation)
	{
		Transform trans = body.transform;
		trans.parent = m_Transform;
		trans.localRotation = Quaternion.identity;
		trans.localPosition = Vector3.zero;
		m_Model = body;
		m_Animator = mobAnimation;
		m_Animator.RessurectMob();
		m_Animator.SetSpeedValue(0, 0);
		m_Animator.SetFlyAway(true);

		Transform hips = PrefabManager.FindChild(trans, PrefabManager.Hips);
		if (hips != null)
		{
			m_BurnEffect = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Goblin_Afterburner);
			Transform effTrans = m_BurnEffect.transform;
			effTrans.parent = hips;
			effTrans.localPosition = Vector3.zero;
			effTrans.localScale = Vector3.one;
		}
	}

	public void StartFlight(int seed)
	{
		m_Flying = true;
		m_Start = m_Transform.localPosition;
		m_VectorUp = m_Transform.up;
		
		SunnyRandom.seed = seed;

		Vector3 vectorLook = PhysicsManager.GetLookVectorProjection(CameraTracker.m_CameraTrm.forward, m_Transform.up);
		Vector3 vectorRight = PhysicsManager.GetLookVectorProjection(CameraTracker.m_CameraTrm.right, m_Transform.up);
		// With random r, the angle is r·π/2 + π/4: r = 0 gives 45°, and r = 0.5 gives 90°, which
		// points along the negated camera look, back toward the viewer.
		float angle = (SunnyRandom.GetRandom(0, 1) * Mathf.PI)/2 + (Mathf.PI/4);
		m_HorizontalVelocity = (vectorRight * Mathf.Cos(angle) - vectorLook * Mathf.Sin(angle)).normalized;

		m_Transform.forward = m_HorizontalVelocity;
		m_HorizontalVelocity *= HorizontalVelocity;
	}

	private void Update()
	{
		if (m_Flying)
		{
			m_CurrentTime += Time.deltaTime;
			// Height is 25t − 5t², peaking at 2.5 seconds at 31.25 units; the forward below is
			// this position's derivative, so the body faces its velocity.
			m_Transform.localPosition = m_Start + m_HorizontalVelocity*m_CurrentTime + (VecticalVelocity - Gravity*m_CurrentTime/2)*m_CurrentTime*m_VectorUp;
			Vector3 forward = m_HorizontalVelocity + (VecticalVelocity - Gravity*m_CurrentTime)*m_VectorUp;
			m_Transform.forward = forward;

			if (m_CurrentTime >= AnimationTimeBeforeScale)
			{
				float currTime = m_CurrentTime - AnimationTimeBeforeScale;
				if (currTime >= ScaleDuration)
				{
					// Destroy object
					PrefabsBuffer.LetPrefabGo(m_Model);
					PrefabsBuffer.LetPrefabGo(m_BurnEffect);
					Destroy(gameObject);
				}
				else
				{
					// At t = 4.5 the fraction is 0.5, so the scale is halved.
					currTime /= ScaleDuration;
					m_Transform.localScale = Vector3.one*(1 - currTime);
				}
			}
		}
	}
}
