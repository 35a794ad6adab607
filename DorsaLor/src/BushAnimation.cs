using UnityEngine;

// Plays a bouncing animation of a bush. If the bush is it's original scale - it becomes a little bit bigger now, If the bush is a little bit bigger than it's origin - it becomes a little bit smaller
public class BushAnimation : VisualAnimation {
	// Linear speed
	private const float AnimationTime = 0.7f;
	
	private bool	m_IsAnimating;
	private	float	m_AnimationTime;
	// Original scale
	private	Vector3	m_InitialScale;
	
	/// <summary>
	/// If the standart relativeness is 1 (10 for building radius, 5 for mobs?) - sphere radius is a little bit bigger than needed, on default. If there are no needs - initialize here
	/// </summary>
	public float m_SphereScale = 1.0f;
	
	protected override void Start()
	{
		base.Start();
		
		// We will trigger it for not very careful objects
		SphereCollider c		= gameObject.AddComponent<SphereCollider>();
		c.radius				*= m_SphereScale;
		Vector3 v				= c.center;
		// Raising the center by the radius puts the bottom of the sphere at the pivot.
		v.y						= c.radius;
		c.center				= v;
		c.isTrigger			= true;
		
		m_Transform			= transform;
	}

	private void	Update ()
	{
		if (m_IsAnimating)
		{
			m_AnimationTime		+= Time.deltaTime;
			
			// End of the animation
			if (m_AnimationTime > AnimationTime)
			{
				m_AnimationTime	= AnimationTime;
				m_IsAnimating		= false;
			}
			// Float in {0, 4}
			float m				= m_AnimationTime / AnimationTime * 4.0f;
			// {0; 2} increase, (2; 4} - decrease
			float scale			=
							(m < 2.0f ? 1 : -1) * (Mathf.Cos(m * Mathf.PI) - 1) * 0.07f;
			
			m_Transform.localScale	= new Vector3(m_InitialScale.x * (1.0f + scale), m_InitialScale.y * (1.0f - scale * 2.0f), m_InitialScale.z * (1.0f + scale));
		}
	}
	
	/// <summary>
	/// Make a bounce of a bush
	/// </summary>
	private void PlayAnimation()
	{
		// Ignored while bouncing, so the initial scale is never captured mid-bounce.
		if (!m_IsAnimating)
		{
			m_IsAnimating		= true;
			m_AnimationTime	= 0.0f;
			// We want to return to the original scale after the animation
			m_InitialScale		= m_Transform.localScale;
		}
	}
	
	private void OnTriggerEnter(Collider collision)
	{
		// The camera's own trigger does not bounce bushes.
		if (string.Equals(PrefabManager.MainCameraTag, collision.gameObject.tag))
			return;
		PlayAnimation();
	}
}
