/*
 * A hero altar that marks and frees surrounding cells with an argument of 32 and requires a
 * pentagon site. While it is being upgraded past level 1, it reports storage capacity and max
 * level from the downgrade info.
 */
using UnityEngine;
using SimpleJSONExt;

public class BuildingHeroAltar : BuildingBase
{
	public int 			m_MaxLevel;
	private int 		_StorageCapacity;
	public int			m_StorageCapacity{
		get{
			// During an upgrade the previous level's capacity still applies. If no storage
			// downgrade info exists, the stored value is used.
			if (m_UnderConstruction && m_Level != 1){
				BuildingsInfo.BuildingInfoStorage infoDowngrade = BuildingsInfo.GetDowngradeInfo(this) as BuildingsInfo.BuildingInfoStorage;
				
				if (infoDowngrade != null){
					return infoDowngrade.m_Capacity;
				}
			}
			return _StorageCapacity;
		}
		set{
			_StorageCapacity = value;
		}
	}

	public override void MarkCells (BuildingPosition pos)
	{
		base.MarkCells (pos);
		
		MarkCellsAround (pos, 32);
	}

	public override void FreeCells (BuildingPosition pos)
	{
		base.FreeCells (pos);
		
		FreeCellsAround (pos, 32);
	}
	
	public override bool IsPossitionAppropriate (BuildingPosition pos)
	{
		return IsPossitionAppropriateAndPentagon (pos);
	}

	public int GetMaxAvailableLevel()
	{
		if (m_UnderConstruction && m_Level != 1){
			BuildingsInfo.BuildingInfoHeroAltar infoDowngrade = BuildingsInfo.GetDowngradeInfo(this) as BuildingsInfo.BuildingInfoHeroAltar;
			
			if (infoDowngrade != null){
				return infoDowngrade.m_MaxLevel;
			}
		}

		return m_MaxLevel;
	}
}
