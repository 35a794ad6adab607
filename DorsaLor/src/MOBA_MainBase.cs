/*
 * A tower used as the MOBA main base. Its parameters come from the arena's "moba_base" entry, its
 * explosion only reactivates the object, and its orientation is fixed.
 */
using UnityEngine;

public class MOBA_MainBase : MOBA_Tower
{
	protected override void ApplyParameters()
	{
		// The type is set before ApplyParameters reads the arena entry.
		m_BuildingType = BuildingType.MOBA_Base;

		ApplyParameters((string)ArenasInfo.GetArenaInfo(m_MyGameManager.GetLevelName())["moba_base"]);
	}

	//--------------------------------------------------------------------------------------------

	protected override void ExplodeBuilding()
	{
		// Destruction keeps the object active instead of running the tower's explosion.
		gameObject.SetActive(true);
	}

	//*****************************************************************

	public void PlayVictoryDestruction()
	{
		m_TowerInfo.DestroyTower();
	}

	//--------------------------------------------------------------------------------------------

	public override void ApplyOrientation()
	{
		//Nothing to do. Fixed position
	}
}
