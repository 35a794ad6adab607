/*
 * Sends every respawning mob to the building manager's landing point, whatever player is passed
 * in.
 */
using UnityEngine;

public class ArenaManagerDungeon : ArenaManager
{


	#region For mobs
	public override Vector3 GetRandomRespawnPoint( BaseObject player )
	{
		return m_MyGameManager.m_BuildingManager.m_LandingPoint.GetLocalPosition();
	}
	#endregion
}
