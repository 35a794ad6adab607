/*
 * The main house, which holds the magic storage and energy limits. On planet-building games it
 * pushes these and its level to the land lord. It needs a pentagon site with its surroundings and
 * a path from the landing point. It reserves surrounding cells with an argument of 4. Its
 * positions are taken from the collider's bounds centre, projected onto the planet or the flat
 * ground.
 */
using UnityEngine;
using SimpleJSONExt;

public class BuildingMainHouse : BuildingBase
{
	private int 			_MagicStorageCapacity;
	public int				m_MagicStorageCapacity{
		get{
			// While upgrading past level 1, the previous level's storage capacity is reported
			// instead of the stored value.
			if (m_UnderConstruction && m_Level != 1){
				BuildingsInfo.BuildingInfoStorage infoDowngrade = BuildingsInfo.GetDowngradeInfo(this) as BuildingsInfo.BuildingInfoStorage;
				
				if (infoDowngrade != null){
					return infoDowngrade.m_Capacity;
				}
			}
			return _MagicStorageCapacity;
		}
		set{
			// Every assignment is pushed to the land lord on planet-building games, so the
			// displayed maximum stays in step.
			if (m_MyGameManager.IsPlanetBuilding() && m_MyGameManager.m_LandLord != null) {
				m_MyGameManager.m_LandLord.MagicMax	= value;
			}
			_MagicStorageCapacity = value;
		}
	}

	//MAX WALLS
	public int 			m_MaxWalls;
	
	int 				_MaxEnergy;
	
	public int 			m_MaxEnergy{
		get {
			return _MaxEnergy;
		}
		set{
			_MaxEnergy = value;
			
			if (m_MyGameManager.IsPlanetBuilding() && m_MyGameManager.m_LandLord != null) {
				m_MyGameManager.m_LandLord.EditorEnergyMax	= value;
			}
		}
	}
	
	public int			m_MaxDistance;

	public override bool InitObject ()
	{
		if(base.InitObject() == false)
		{
			return false;
		}
		
		// Sets the main house's aggro value, 500 here, against the gate's 400.
		m_AggroVal										= 500;
		
		return true;
	}

	

	public override void LoadInfoFromServer (JSONNode json)
	{
		base.LoadInfoFromServer (json);
		
		if (m_UnderConstruction)
		{
			// While under construction, capacity comes from the info for the previous level, level
			// minus one.
			BuildingsInfo.BuildingInfoCommon info			  = BuildingsInfo.GetInfoForLevel(m_BuildingType, m_Level - 1);
			m_MagicStorageCapacity							  = (info as BuildingsInfo.BuildingInfoStorage).m_Capacity;
		}
	}

	protected override void ConstructionFinished (bool updateDB)
	{
		base.ConstructionFinished (updateDB);

		if (m_MyGameManager.IsPlanetBuilding() && m_MyGameManager.m_LandLord != null) {
			m_MyGameManager.m_LandLord.MagicMax	= m_MagicStorageCapacity;
			m_MyGameManager.m_LandLord.EditorEnergyMax	= m_MaxEnergy;
			m_MyGameManager.m_LandLord.MainHouseLevel	= m_Level;
		}
	}


	public override bool IsPossitionAppropriate (BuildingPosition pos)
	{
		// The site must pass the pentagon-and-surroundings check and also have a clear path from
		// the landing point.
		if (IsPossitionAppropriateAndPentagonAndAround (pos) &&
		    InstanceErrors.NoError == m_MyGameManager.m_BuildingManager.CheckPathFromLandingPoint(pos.m_Key))
			return true;

		return false;
	}

	protected override void DeselectThisBuilding ()
	{
		// On leaving the selection, shows the path error only when the site itself is otherwise
		// valid.
		if (IsPossitionAppropriateAndPentagonAndAround(m_BuildPosition)){
			InstanceErrors ret		= m_MyGameManager.m_BuildingManager.CheckPathFromLandingPoint(m_BuildPosition.m_Key);

			if (ret != InstanceErrors.NoError) {
				GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(ret), FENNOVO.GUICanvasMessage.Kind.Normal);
			}
		}

		base.DeselectThisBuilding ();
	}

	public override void CreateInfoAboveTheObject (bool namenLevel, bool bar)
	{
		CreateAllBars(namenLevel, bar);
	}

	public override float GetBarHeight ()
	{
		// Puts the bar half a unit below the collider half-height, or at 0 with no collider.
		return (m_ColliderHeight > 0)? (m_ColliderHeight - 0.5f): 0;
	}

	public override Vector3 GetLocalPosition ()
	{
		if (m_Collider != null) {
			// The collider centre is made relative to the game manager. On a sphere it is pushed
			// out to the planet radius; on flat ground it takes the transform's height.
			Vector3 center = m_Collider.bounds.center - m_MyGameManager.m_Transform.localPosition;
			
			switch(m_MyGameManager.m_PhysicsManager.m_PhysicsType)
			{
			case PhysicsManager.PhysicsType.Sphere:
				center	= center.normalized * m_MyGameManager.m_PhysicsManager.m_PlanetRadius;
				break;
			case PhysicsManager.PhysicsType.Flat:
				center.y= m_Transform.localPosition.y;
				break;
			}
			return center;
		}
		return base.GetLocalPosition ();
	}

	public override Vector3 GetPosition ()
	{
		if (m_Collider != null) {
			return m_Collider.bounds.center;
		}
		return base.GetPosition ();
	}

	public override void MarkCells (BuildingPosition pos)
	{
		base.MarkCells (pos);
		
		// Marks the extra cells around the site, using an argument of 4.
		MarkCellsAround (pos, 4);
	}

	public override void FreeCells (BuildingPosition pos)
	{
		base.FreeCells (pos);
		
		FreeCellsAround (pos, 4);
	}

	protected override void ShowHelper ()
	{
		base.ShowHelper ();
		
		m_MyGameManager.m_BuildingManager.ShowPentagonsHelper();
		
	}
}
