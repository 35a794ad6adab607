using UnityEngine;

// Make a color changing animation for building on spawn
public class BuildingTintColorAnimation : VisualAnimation {
	public bool m_IsLast;
	
	private const float Duration = 0.6f;
	private Material m_Material;
	private float m_Time;
	// Color to set to an object
	private Color m_Color;
	private bool m_Animating;
	// Object, which is last in the animation order should call the rest of buildings to animate
	private bool m_AnimatedLast;
	
	protected override void Awake ()
	{
		base.Awake ();
		MeshRenderer renderer	= GetComponentInChildren<MeshRenderer>();
		m_Material	= renderer.material;
	}
	
	// Start the animation
	private void	Animate()
	{
		m_Time			= 0.0f;
		m_Color			= new Color(0, 0, 0, 0);
		m_Material.SetColor(PrefabManager.TintColor, m_Color);
		
		m_Animating		= true;
		m_AnimatedLast	= false;
	}
	
	// Start additional animation for the case object is intended for animation from other object (last object in the queue)
	public void	Animate2()
	{
		// Jumps to the peak at 0.36 s, so all buildings fade from full tint together.
		m_Time			= Duration * 0.6f;
		m_Animating		= true;
	}
	
	private void	OnEnable()
	{
		Animate();
	}
	
	void Update ()
	{
		if (true == m_Animating)
		{
			m_Time	+= Time.deltaTime;
			
			if (m_Time >= Duration)
			{
				m_Time		= Duration;
				m_Animating	= false;
			}
			const float ANGLE_BETWEEN_MIN_MAX	= Mathf.PI * 5.0f / 6.0f;
			
			// The tint rises to 1 at 60% of Duration (0.36 s) and ends at sin(5π/6) = 0.5.
			m_Color.r	= Mathf.Sin(ANGLE_BETWEEN_MIN_MAX * m_Time / Duration);
			m_Color.g	= m_Color.r;
			m_Color.b	= m_Color.r;
			m_Color.a	= m_Color.r;
			
			m_Material.SetColor(PrefabManager.TintColor, m_Color);
			
			// The tint reaches 0.5 at 0.12 s. The flag limits this to once per enable.
			if (m_IsLast && !m_AnimatedLast && m_Color.r >= 0.5f)
			{
				m_AnimatedLast	= true;
				
				// Searches from the grandparent, so the buildings must sit under it; this object
				// is among those restarted.
				BuildingTintColorAnimation []buildings	= m_Transform.parent.parent.GetComponentsInChildren<BuildingTintColorAnimation>();
				
				foreach (BuildingTintColorAnimation building in buildings)
				{
					building.Animate2();
				}
			}
		}
	}
}
