/*
 * A gate defense building that stands on its own hex and also on a forward hex. It is moved
 * through the building manager and carries up to two fireball weapons, on a left spot and a right
 * spot. InitGates runs on init, when construction finishes and on a skin change. It rescales the
 * model to the manager's gate size, measures collider height and radius, and creates the weapons
 * unless the game is in one-team layer mode. The weapons tick only while the gate is alive,
 * active, has weapons enabled and this client makes decisions. OnDestroy cleans them up and
 * unsubscribes the player-init handler added in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSONExt;
using DorsaLor.Info;

public class BuildingGate : DefenseBuilding
{
	public BaseObject			m_Tower1;
	public BaseObject			m_Tower2;
	public bool					m_WeaponsEnabled = true;
	public float				tower2HP = 0.7f;
	public float				tower1HP = 0.35f;
	public bool 				m_CanBeDamaged = true;
	
	BuildingWeaponSpot			m_LeftWeaponSpot;
	BuildingWeaponSpot			m_RightWeaponSpot;

	BuildingWeapon				m_LeftWeapon;
	BuildingWeapon				m_RightWeapon;

	/// <summary>
	/// Read from the server's "y" field; FindClosestPoint uses this cell's centre as the origin of
	/// its direction test.
	/// </summary>
	int							m_InitialCell;
	/// <summary>
	/// The second cell the gate counts as standing on. IsPossitionAppropriate requires it to be
	/// unavailable and adjacent to the new cell.
	/// </summary>
	public int 					m_ForwardKey;
	public int 					m_ForwardKeyTaken;

	int 						m_CellsToFindLeft;
	
	/// <summary>
	/// A spot whose object name contains "Left" becomes the left spot, and every other spot becomes
	/// the right spot. With several non-left spots, the last one found wins.
	/// </summary>
	protected virtual void InitWeapons()
	{
		BuildingWeaponSpot[] spots	= GetComponentsInChildren<BuildingWeaponSpot>();

		for (int i = 0; i < spots.Length; ++i) {
			if (spots[i].gameObject.name.Contains("Left")){
				m_LeftWeaponSpot	= spots[i];
			}
			else {
				m_RightWeaponSpot	= spots[i];
			}
		}		
	}

	public override void LoadInfoFromServer (JSONNode json)
	{
		base.LoadInfoFromServer (json);
		
		m_InitialCell				= json["y"].AsInt;
	}
	public override bool IsStandingAtPoint(int key)
	{
		// A key matches when it is either the gate's base cell or its forward cell.
		return base.IsStandingAtPoint(key) || m_ForwardKey == key;
	}

	public override void CreateInfoAboveTheObject (bool namenLevel, bool bar)
	{
		CreateAllBars(namenLevel, bar);
	}

	public override void ChangeSkinInRealtime (string skin)
	{
		base.ChangeSkinInRealtime (skin);
		
		InitGates ();
	}

	public override bool MoveToPosition (Vector3 position, bool initialPlacing = false)
	{
		HexGridSphere.PointInfo hex			= m_MyGameManager.m_BuildingManager.GetClosestPoint(position) as HexGridSphere.PointInfo;

		// Dropping onto the current build cell is treated as no move, except during initial
		// placing.
		if (!initialPlacing && hex.m_MyKey == m_BuildPosition.m_Key){
			return false;
		}

		m_MyGameManager.m_BuildingManager.MoveGate(this, hex, position);

		return true;
	}

	/// <summary>
	/// Expands outward one ring of neighbours at a time. A neighbour qualifies when it is
	/// unchecked, not already in this ring or the next, has height 0, and lies ahead of the initial
	/// cell along the direction from the main house to the gate. Qualifying cells that are not
	/// available go into list, and each non-road one uses up one of left. For example, with left 2,
	/// two such cells bring it to 0 and stop the search.
	/// </summary>
	bool FindClosestPoint(List<int> list, int left, List<HexGridSphereWithSkirts.PointInfoSkirt> hexes, List<int> checkedHexes)
	{
		List<HexGridSphereWithSkirts.PointInfoSkirt> newHexes = new List<HexGridSphereWithSkirts.PointInfoSkirt>();
		BuildingManager bManager							  = m_MyGameManager.m_BuildingManager;
		List<int> availableHexes							  = bManager.GetAvailableCells();

		Vector3 myDir			 				   			  = GetLocalPosition() - bManager.m_MainHouse.GetLocalPosition();
		Vector3 initialDir									  = bManager.m_HexGrid.GetHexForKey(m_InitialCell).m_CenterPoint;
		
		for (int i = 0; i < hexes.Count; ++i) {
			for (int j = 0; j < hexes[i].m_PointsCount; ++j) {
				HexGridSphereWithSkirts.PointInfoSkirt neighbour = hexes[i].m_ConnectedHex[j];

				if (!checkedHexes.Contains(neighbour.m_MyKey) &&
				    !newHexes.Contains(neighbour) && 
					!(hexes.Contains(neighbour)) && 
					neighbour.m_HexHeight == 0 && 
					Vector3.Dot(neighbour.m_CenterPoint - initialDir, myDir) > 0.0f){

					if (!availableHexes.Contains(neighbour.m_MyKey)){
						list.Add(neighbour.m_MyKey);

						if (!bManager.IsCellRoad(neighbour.m_MyKey)){
							--left;
							if (left == 0){
								return false;
							}
						}
					}
					
					newHexes.Add(neighbour);
				}
			}
		}

		// The current ring is marked checked only after the scan; hexes.Contains keeps neighbours
		// inside the ring from being taken during the scan.
		for (int i = 0; i < hexes.Count; ++i) {
			checkedHexes.Add(hexes[i].m_MyKey);
		}

		// Stops when a ring finds no new qualifying neighbour.
		if (newHexes.Count == 0) {							
			return false;
		}

		return FindClosestPoint (list, left, newHexes, checkedHexes);
	}

	protected override void ConstructionFinished (bool updateDB)
	{
		base.ConstructionFinished (updateDB);
		
		InitGates();

	}

	protected override void Awake()
	{
		base.Awake ();
		
		// Recolours the wall once player info arrives. OnDestroy removes this handler so the event
		// stops calling a destroyed gate.
		EventManager.m_PlayerInit					+= MyPlayerWasInitialized;
	}

	void MyPlayerWasInitialized(PlayerInfo player)
	{
		ChangeColorForWall();
	}

	protected override void UpdateBuildingVisualByLevel ()
	{
		base.UpdateBuildingVisualByLevel ();
		
		// The gate size from the building manager overrides any scale set by the level visuals.
		m_TrsRealGameObject.localScale		= Vector3.one * m_MyGameManager.m_BuildingManager.GetGatesSize();
	}
	
	protected virtual void InitGates()
	{
		if (m_TrsRealGameObject != null) {
			m_TrsRealGameObject.localScale	= Vector3.one * m_MyGameManager.m_BuildingManager.GetGatesSize();
		}
		
		if (m_RealGameObject != null) {	
			BoxCollider collider			= m_RealGameObject.GetComponent<BoxCollider>();			
			
			if (collider != null) {
				// Half the box height times the vertical scale: a size.y of 4 at scale 1.5 gives
				// 3. The radius below is half the box width times the horizontal scale.
				m_ColliderHeight			= collider.size.y / 2 * m_Transform.localScale.y;
				
				Vector3 vec3				 = collider.size;
				vec3.y						 = 0.0f;
				
				m_ColliderRadius			= vec3.x / 2 * m_Transform.localScale.x;
			}
		}
		
		m_AggroVal							= 400;

		// In one-team layer mode no weapons are created here.
		if (!m_MyGameManager.IsOneTeamLayerMode()) {
			InitWeapons();				
			
			if (m_LeftWeaponSpot != null) {
				m_LeftWeapon				= new BuildingWeaponFireBall(this, m_LeftWeaponSpot);
			}
			
			if (m_RightWeaponSpot != null) {
				m_RightWeapon				= new BuildingWeaponFireBall(this, m_RightWeaponSpot);
			}
		}
	}

	public override bool InitObject()
	{
		if(base.InitObject() == false)
		{
			return false;
		}
		
		InitGates();
		
		return true;
	}

	protected override void ApplyMobTag()
	{
		if (!m_MyGameManager.IsOneTeamLayerMode()) {
			base.ApplyMobTag ();
		}
		else {
			// In one-team mode the tag is not applied; only the MagicWall mesh is moved to the
			// dead layer.
			GameObject magicWallMesh	= m_TrsRealGameObject.Find("MagicWall").gameObject;
			
			CollidersLayerHelper.SetDeadLayer(magicWallMesh.transform, true);
		}
	}

	public override void ApplyNormalLayer ()
	{
		base.ApplyNormalLayer ();
		
		if (m_Transform.childCount > 0) {
			GameObject magicWallMesh	= m_TrsRealGameObject.Find("MagicWall").gameObject;
			
			// Peaceful or dungeon games put the wall on the dead layer; otherwise the wall takes
			// the hard spell layer for its mob tag.
			if (m_MyGameManager.IsPeacefulMode() || 
			    m_MyGameManager.IsDungeon()) {
				CollidersLayerHelper.SetDeadLayer(magicWallMesh.transform, true);
			}
			else {
				magicWallMesh.layer			= CollidersLayerHelper.GetHardLayerForSpellFromTag(mobTag);
			}

			ChangeColorForWall();
		}
	}

	public override float GetBarHeight ()
	{
		// Puts the bar 2 units above the collider half-height, or at 0 when no collider was
		// measured.
		return (m_ColliderHeight > 0)? (m_ColliderHeight + 2): 0;
	}

	public override void SaveThisPositionAsGood ()
	{
		base.SaveThisPositionAsGood ();
		
		// The forward cell is recorded together with the good position, so both are saved as one
		// placement.
		m_ForwardKeyTaken			= m_ForwardKey;
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		if (m_LeftWeapon != null) {
			m_LeftWeapon.CleanUp();
		}
		
		if (m_RightWeapon != null) {
			m_RightWeapon.CleanUp();
		}

		EventManager.m_PlayerInit					-= MyPlayerWasInitialized;
	}

	public override void RessurectObject (byte percentage, bool animate = true, bool synch = true)
	{
		base.RessurectObject (percentage, animate, synch);
		
		if (m_LeftWeapon != null) {
			m_LeftWeapon.RessurectObject();
		}
		
		if (m_RightWeapon != null) {
			m_RightWeapon.RessurectObject();
		}
	}

	protected override void FixedUpdate2 (float deltaTime)
	{
		base.FixedUpdate2 (deltaTime);
		
		// Weapons do not update while the gate is dead, inactive, has weapons disabled, or this
		// client is not making decisions.
		if (IsDead() || 
		    !m_MyGameManager.IsResponsibleForDecisions() || 
		    !m_WeaponsEnabled ||
		    !gameObject.activeSelf) {
			return;
		}
		
		if (m_LeftWeapon != null) {
			m_LeftWeapon.Update(deltaTime);
		}
		
		if (m_RightWeapon != null) {
			m_RightWeapon.Update(deltaTime);
		}
	}
	
	protected override void OnDamage (ElementBase spell, int damage, byte flag)
	{
		base.OnDamage (spell, damage, flag);
	}

	public override bool CanRotate ()
	{
		return false;
	}

	public override bool CanBeDamaged ()
	{
		return m_CanBeDamaged;
	}

	public override void FreeCells (BuildingPosition pos)
	{
		// Only the key cell is passed to the manager, with no surrounding cells.
		m_MyGameManager.m_BuildingManager.ClearBuildingLocation(pos.m_Key, this);
	}

	public override void MarkCells (BuildingPosition pos)
	{
		m_MyGameManager.m_BuildingManager.SetBuildingLocation(pos.m_Key, this);
	}

	public static bool IsPossitionAppropriateForConstruction(int key, BuildingManager bManager)
	{
		return bManager.IsCellFreeToBuildDefence(key);
	}

	/// <summary>
	/// The target cell must be available and the current forward cell must not be. The two must
	/// also be direct neighbours.
	/// </summary>
	public override bool IsPossitionAppropriate (BuildingPosition pos)
	{
		if (m_MyGameManager.m_BuildingManager.IsHexAvailable(pos.m_Key) && !m_MyGameManager.m_BuildingManager.IsHexAvailable(m_ForwardKey)){
			HexGridSphereWithSkirts.PointInfoSkirt newHex = m_MyGameManager.m_BuildingManager.m_HexGrid.GetHexForKey(pos.m_Key) as HexGridSphereWithSkirts.PointInfoSkirt;
			HexGridSphereWithSkirts.PointInfoSkirt remainedHex = m_MyGameManager.m_BuildingManager.m_HexGrid.GetHexForKey(m_ForwardKey) as HexGridSphereWithSkirts.PointInfoSkirt;

			for (int i = 0; i < newHex.m_PointsCount; ++i) {
				if (newHex.m_ConnectedHex[i] == remainedHex){
					return true;
				}
			}
		}

		return false;
	}

	public override void ReturnToLastGoodPosition (Vector3 pos)
	{
		// Moves back to the hex of the last taken position, using the given world position.
		HexGridSphere.PointInfo hex			= m_MyGameManager.m_BuildingManager.m_HexGrid.GetHexForKey(m_TakenPosition.m_Key);
		
		m_MyGameManager.m_BuildingManager.MoveGate(this, hex, pos);
	}

	public override bool IsWalkable ()
	{
		return true;
	}
}
