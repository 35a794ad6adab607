/*
 * Turns a sphere trigger around a mine into an approach zone. While the local player's character
 * stays inside, an approach event is raised every physics step for gold, magic-core and magic
 * mines. Leaving raises a retreat event for any mine type.
 */
using UnityEngine;

public class MineDungeonEntrance : MonoBehaviour
{
	private const float m_Radius = 10f;
	public BuildingMine m_Mine;
	public SphereCollider m_Collider;
	private void Start()
	{
		m_Collider = gameObject.AddComponent<SphereCollider>();
		// Collider radius is in local units, so dividing by the x scale keeps the world radius at
		// 10 under uniform scale; for example, scale 2 gives a local radius of 5.
		m_Collider.radius = m_Radius / transform.localScale.x;
		m_Collider.isTrigger = true;
		// Starts disabled, so no trigger callbacks fire until other code enables it.
		m_Collider.enabled = false;
	}
	private void OnTriggerStay(Collider collision)
	{
		GamePlayer gamePlayer = CollidersLayerHelper.GetBaseObject(collision) as GamePlayer;
		if (gamePlayer != null && gamePlayer.IsCharacterMine())
		{
			switch (m_Mine.m_BuildingType)
			{
				case BuildingType.GoldMine:
				case BuildingType.MagicCore:
				case BuildingType.MagicMine:
					GUIEventManager.OnBuildingApproach(m_Mine);
					return;
			}
		}
	}
	private void OnTriggerExit(Collider collision)
	{
		GamePlayer gamePlayer = CollidersLayerHelper.GetBaseObject(collision) as GamePlayer;
		if (gamePlayer != null && gamePlayer.IsCharacterMine())
		{
			GUIEventManager.OnBuildingRetreat(m_Mine);
		}
	}
}
