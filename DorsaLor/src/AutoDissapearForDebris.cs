using UnityEngine;

/// <summary>
/// Auto dissapear for debris. <see cref="AllDebris"/> is used to store all debris, <see cref="AutoDissapearForDebris"/> is used for each debris.
/// </summary>
public class AutoDissapearForDebris : VisualAnimation
{
	private bool m_Dissapear;
	private Rigidbody m_RigidBody;
	/// <summary>
	/// Starts removed, so PrepareForReuse does nothing until an Init call; this also blocks a
	/// second release.
	/// </summary>
	private bool m_Removed = true;
	private const float m_DestroyTime = 5; //seconds
	private float m_LifeTime;
	private Collider m_Collider;
	/// <summary>
	/// Minimum debeis life time.
	/// </summary>
	public float m_MinLifeTime = 5;
	/// <summary>
	/// Maximum debeis life time.
	/// </summary>
	public float m_MaxLifeTime = 10;
	/// <summary>
	/// Script to store all debeis.
	/// </summary>
	public AllDebris m_AllDebris;

	protected override void Awake ()
	{
		base.Awake ();
		m_RigidBody = GetComponent<Rigidbody> ();
		m_Collider = GetComponentInChildren<Collider> ();
	}

	/// <summary>
	/// Activates the debeis (applies respective force, enables rigidbody, etc.).
	/// </summary>
	/// <param name="velocity">Initial velocity.</param>
	public void InitFallingDebris(Vector3 velocity)
	{
		m_RigidBody.velocity = velocity * 3;
		// Each axis spins at a random rate within about ±2.5π rad/s.
		m_RigidBody.angularVelocity = new Vector3 (Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f) * Mathf.PI * 5;
		m_Removed = false;
		m_LifeTime = 0;
	}

	/// <summary>
	/// Activates the debeis for a short while before dissapearing.
	/// </summary>
	public void InitLayingDebris ()
	{
		m_Dissapear = true;
		// Starting at -30 with a 5 s disappear time keeps laying debris for 35 s.
		m_LifeTime = -30;
		m_Removed = false;
		m_Collider.enabled = false;
		m_RigidBody.angularVelocity = m_RigidBody.velocity = Vector3.zero;
	}

	/// <summary>
	/// Prepares for reuse - disables debeis and adds it to <see cref="PrefabsBuffer"/>.
	/// </summary>
	public void PrepareForReuse ()
	{
		if(!m_Removed)
		{
			m_Removed = true;
			m_Dissapear = false;
			// Both disappear paths turned the collider off, so it is restored for the next use.
			m_Collider.enabled = true;
			PrefabsBuffer.LetPrefabGo (gameObject);
			GameManager.GetGameManager().m_PhysicsManager.m_ForceField.ObjectWasDestroyed (m_Transform);
			m_AllDebris.RemoveDebris (this);
		}
	}

	/// <summary>
	/// Updates the debeis (used in <see cref="AllDebris"/>.
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	public void UpdateDebris(float deltaTime)
	{
		m_LifeTime += deltaTime;
		// Disappear phase: released after m_DestroyTime seconds, counted from 0 or from a negative
		// start.
		if(m_Dissapear)
		{
			if(m_LifeTime >= m_DestroyTime)
			{
				PrepareForReuse ();
			}
		}
		else if((m_LifeTime >= m_MinLifeTime && m_RigidBody.velocity.sqrMagnitude < 0.5f) || m_LifeTime >= m_MaxLifeTime)
		{
			// Leaves the falling phase once slow after min life, with speed under about 0.71, or
			// at max life regardless. The timer restarts for the disappear phase.
			m_Collider.enabled = false;
			m_Dissapear = true;
			m_LifeTime = 0;
		}
	}
}
