/*
 * Gives this defense building one fireball weapon for each weapon spot found among its children.
 * This happens only after base initialization succeeds.
 */
using UnityEngine;
using SimpleJSONExt;

public class BuildingBasement : DefenseBuilding
{
	public int						m_TowersCount;

	BuildingWeaponSpot[]			m_WeaponSpots;
	BuildingWeapon[]				m_Weapons;

	protected void InitWeapons()
	{
		m_WeaponSpots			= GetComponentsInChildren<BuildingWeaponSpot>();
		
		// Clears out weapons from an earlier call before the array is replaced.
		if (m_Weapons != null) {
			for (int i = 0; i < m_Weapons.Length; ++i) {
				m_Weapons[i].CleanUp ();
			}
		}
		
		m_Weapons						= new BuildingWeapon[m_WeaponSpots.Length];
		
		for (int i = 0; i < m_Weapons.Length; ++i){			
			m_Weapons[i]				= new BuildingWeaponFireBall(this, m_WeaponSpots[i]);
		}
	}
	
	public override bool InitObject ()
	{
		if(base.InitObject() == false)
		{
			return false;
		}

		InitWeapons();	
		
		return true;
	}
}
