using UnityEngine;

// For a short animation when a unit has fired a bow
public class ShootReturnAnimation : VisualAnimation {
	// How far should the object go back?
	private const float ReturnDistance	= 0.3f;
	// How long is the object moving back?
	private const float ReturnTime		= 0.05f;
	// How long is the object returning to its place?
	private const float ReturnTimeBack	= 0.2f;
	
	// Initial position of the object in local coordinates
	private	Vector3	m_InitialPos;
	
	// Global position of the resturn. Initially it is a destination point of a ray which has fired the bow
	private Vector3	m_GlobPos;
	
	// Is the animation playing currently
	private bool	m_Animated;
	// Time of the animation
	private	float	m_AnimationTime;
	
	protected override void Start()
	{
		base.Start();
		m_InitialPos	= m_Transform.localPosition;
	}
	
	// Start the animation
	public void	Animate()
	{
		m_Animated		= true;
		m_AnimationTime	= 0.0f;
		// Captured at start, so the motion is measured from where the object stood when it fired.
		m_GlobPos		= m_Transform.position;
	}
	
	private void Update ()
	{
		if (m_Animated)
		{
			// Increase time, linear speed
			m_AnimationTime		+= Time.deltaTime;
			
			Vector3	position;
			float time		= m_AnimationTime;
			// Moves back 0.3 along forward over 0.05 s, then returns over 0.2 s, for 0.25 s in
			// all. E.g. at 0.025 s the offset is 0.15.
			if (time <= ReturnTime)
			{
				// is framed in {0, 1}
				position		= m_GlobPos - time / ReturnTime * ReturnDistance * m_Transform.forward;
			}
			else
			{
				time			-= ReturnTime;
				if (time <= ReturnTimeBack)
				{
					// is framed in (0, 1}
					position	= m_GlobPos - (ReturnTimeBack - time) / ReturnTimeBack * ReturnDistance * m_Transform.forward;
				}
				else
				{
					// End of the animation
					m_Transform.localPosition	= m_InitialPos;
					// The final pose is the stored local position, not m_GlobPos.
					m_Animated	= false;
					return;
				}
			}
			
			m_Transform.position	= position;
		}
	}
}
