using UnityEngine;

// Disables an object which is far from Player, but won't be disabled othervise. When distance is close - it enables itself
public class HideObjectWhenFar : DistanceObject {
	private GameObject	m_MyGameObject;
	
	protected override DistanceType	GetDistanceType() { return DistanceType.ClosePlanet; }

	protected override void	Start()
	{
		// Cached before base.Start subscribes to the tracker, so it is set before any distance
		// callback.
		m_MyGameObject	= gameObject;
		base.Start();
	}
	
	protected override bool	Activate()
	{
		// Only a real state change toggles the GameObject.
		if (!base.Activate())
			return false;
		m_MyGameObject.SetActive(true);
		return true;
	}
	
	protected override bool	Deactivate()
	{
		if (!base.Deactivate())
			return false;
		m_MyGameObject.SetActive(false);
		return true;
	}
}
