/*
 * Marks a weapon mount on a building and caches its Transform in Awake.
 */
using UnityEngine;

public class BuildingWeaponSpot : MonoBehaviour 
{
	public Transform m_Transform;

	void Awake()
	{
		m_Transform = this.transform;
	}
}
