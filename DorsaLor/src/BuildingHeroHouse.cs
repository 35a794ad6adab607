/*
 * A hero house placed only where the building manager allows hero houses, with its upgrades capped
 * by the hero altar's level.
 */
using UnityEngine;
using SimpleJSONExt;

public class BuildingHeroHouse : BuildingBase
{
	public TalentTreeType			m_TreeType;	

	public override InstanceErrors CanUpgrade ()
	{
		// The checks run in order: next-level info must exist, then the altar must exist, then the
		// level cap applies.
		BuildingsInfo.BuildingInfoCommon info	= BuildingsInfo.GetInfoForLevel(m_BuildingType, m_Level + 1);
		
		if (info == null) {
			return InstanceErrors.BuildingInfoNotFound;
		}
		
		BuildingHeroAltar altar					= m_MyGameManager.m_BuildingManager.m_HeroAltar;
		
		if (altar == null) {
			return InstanceErrors.NoHeroAltar;
		}
		
		// The requirements table is indexed by the altar's working level minus one; a working
		// level of 3 reads entry 2, which gives the max level for this building type.
		BuildingsInfo.BuildingsRequirements reqs	= BuildingsInfo.GetBuildingsRequirements(altar.GetWorkingLevel() - 1);
		
		if (m_Level >= reqs.m_AmmountOfBuildingsAvailable[(int)m_BuildingType].m_MaxLevel) {
			return InstanceErrors.MaxLevelOfBuildingReached;
		}
		
		return InstanceErrors.NoError;
	}

	public static bool IsPossitionAppropriateForConstruction(int key, BuildingManager bManager)
	{
		return bManager.IsCellFreeToBuildHeroHouse(key);
	}

	public override bool IsPossitionAppropriate (BuildingPosition pos)
	{
		return m_MyGameManager.m_BuildingManager.IsCellFreeToBuildHeroHouse(pos.m_Key);
	}

	protected override void ShowHelper ()
	{
		m_MyGameManager.m_BuildingManager.ShowAltarHelper();
	}
}
