/*
 * Flies a builder to a circle of radius 4, seven units along its target's up, where it orbits at
 * one radian per second. Builders are spread around the circle by instance id over the manager's
 * builder count, and each frame a builder moves at most m_Velocity * deltaTime toward its slot,
 * opening its animator once it arrives at a building still under construction.
 * ApplyBuilderForBuilding and FreeBuilder switch its building and close it.
 */
using UnityEngine;

public class BuilderAnimation : VisualAnimation {
	const float m_RotationSpeed = 1.0f;
	const float ShootingMinDelay = 5.0f;
	const float ShootingMaxDelay = 15.0f;
	const float ShootingTime = 2.0f * Mathf.PI;
	const float m_Height = 7.0f;
	const float m_Radius = 4.0f;


	public Transform m_Target = null;
	public float m_Velocity = 10.0f;
	static int m_InstancesCount = 0;
	int m_InstanceId = 0;
	BuildingBase m_Building = null;
	bool m_IsFarFromTarget = false;
	Animator m_Animator = null;
	bool m_Open = false;

	override protected void Awake()
	{
		base.Awake();
		m_Animator = GetComponentInChildren<Animator>();
	}

	override protected void Start()
	{
		base.Start();
		m_InstanceId = m_InstancesCount;
		m_InstancesCount++;
	}

	public void ApplyBuilderForBuilding(BuildingBase building) 
	{
		m_Target = building.m_Transform;
		m_Building = building;
		SetOpen(false);
	}

	public void FreeBuilder() 
	{
		m_Building = null;
		SetOpen(false);
	}

	void SetOpen(bool open)
	{
		m_Open = open;
		m_Animator.SetBool(MobAnimation.Animation_Open, m_Open);
	}

	void Update ()
	{
		if( m_Target != null ) {
			GameManager gameManager = GameManager.GetGameManager();
			if( gameManager != null ) {
				int buildersCount = gameManager.m_BuildingManager.m_BuildersCount;
				// Example: with 3 builders, ids 0, 1 and 2 get phase offsets 0, 2π/3 and 4π/3.
				float angle = Time.realtimeSinceStartup * m_RotationSpeed + ShootingTime * m_InstanceId / buildersCount;
				Vector3 newPosition = m_Target.position + m_Target.up * m_Height + m_Radius * (m_Target.forward * Mathf.Sin(angle) + m_Target.right * Mathf.Cos(angle) );
				Vector3 up = -gameManager.m_PhysicsManager.GetGravityForPosition( m_Transform.position );
				Vector3 lookVector = newPosition - m_Transform.position;
				if( gameManager.m_PhysicsManager.IsSpherePhysics() ) {
					lookVector = PhysicsManager.GetLookVectorProjection( lookVector, up );
				}
				float distance = lookVector.magnitude;
				float minimum = m_Velocity * Time.deltaTime;
				m_IsFarFromTarget = distance > minimum;
				if(m_IsFarFromTarget) {
					// Stepping, normalizing and scaling by newPosition's length keeps the
					// builder's local position the same length as the slot's position vector while
					// it travels.
					m_Transform.localPosition = (m_Transform.localPosition + minimum * lookVector / distance).normalized;
					m_Transform.localPosition *= newPosition.magnitude;
				}else{
					if(!m_Open && m_Building != null && m_Building.m_UnderConstruction ) {
						SetOpen(true);
					}
					m_Transform.localPosition = newPosition;
				}
				m_Transform.LookAt( m_Transform.localPosition + lookVector, up);
			}
		}
	}
}
