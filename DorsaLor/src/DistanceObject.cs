using UnityEngine;

// Base for objects which switch their state when the camera moves farther away than their distance type allows
public class DistanceObject : VisualAnimation {
	/// <summary>
	/// Order matters: types are compared with &lt; and &gt;, so values must run from nearest to
	/// farthest.
	/// </summary>
	public enum DistanceType {
		WalkingDistance,
		ClosePlanet,
		NormalPlanet,
		FarPlanet
	};
	
	private	bool	m_Activated;
	protected bool	m_Active = true;

	// Determine distance type for each derived object where it is discussible
	protected virtual DistanceType	GetDistanceType() { return DistanceType.ClosePlanet; }
	
	/// <summary>
	/// Returns false when already active, so overrides do their own switching only on a real
	/// change.
	/// </summary>
	protected virtual bool	Activate()
	{
		if (m_Active)
			return false;
		m_Active	= true;
		return true;
	}
	
	protected virtual bool	Deactivate()
	{
		if (!m_Active)
			return false;
		m_Active	= false;
		return true;
	}
	
	/// <summary>
	/// Active while the camera's distance type is at or below this object's; e.g. a ClosePlanet
	/// object turns off at NormalPlanet.
	/// </summary>
	public virtual void	DistanceWaschChangedTo(DistanceType type)
	{
		if (m_Active)
		{
			if (type > GetDistanceType())
				Deactivate();
		}
		else
		{
			if (type <= GetDistanceType())
				Activate();
		}
	}

	protected override void Start()
	{
		base.Start();
		// Ext: We can't initialize everything for objects, which are created from prefabs that were disabled
		m_Activated	= true;
		CameraTracker.m_Instance.SubscribeForDeactivationWhenFar(this);
	}

	protected virtual void	OnEnable()
	{
		// The first enable comes before Start, which subscribes itself, so this guard stops a
		// double subscription.
		if (!m_Activated)
			return;
		
		CameraTracker.m_Instance.SubscribeForDeactivationWhenFar(this);
	}

	private void OnDisable()
	{
		if (!m_Activated)
			return;
		
		CameraTracker.m_Instance.UnsubscribeForDeactivationWhenFar(this);
	}
}
