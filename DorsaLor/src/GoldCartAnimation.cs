/*
 * Replays the attached Animation at random intervals of 10 to 20 seconds. The timer starts at
 * zero, so the first play happens on the first Update.
 */
using UnityEngine;

public class GoldCartAnimation : VisualAnimation {
	private const float CooldownMinimum = 10.0f;
	private const float CooldownMaximum = 20.0f;
	private float m_TimeForNextAnimation;
	
	private Animation m_Animation;
	
	protected override void Start ()
	{
		base.Start();
		m_Animation = GetComponent<Animation>();
	}
	
	private Vector2 m_Cooldown = new Vector2(CooldownMinimum, CooldownMaximum);

	private void	Update()
	{		
		m_TimeForNextAnimation	-= Time.fixedDeltaTime;
		if (m_TimeForNextAnimation <= 0.0f)
		{
			// A Random.value of 0.5 gives a 15 s wait.
			m_TimeForNextAnimation	= Random.value * (m_Cooldown.y - m_Cooldown.x) + m_Cooldown.x;
			
			m_Animation.Play();
		}
	}
}
