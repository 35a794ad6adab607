/*
 * Builds a two-team MOBA arena on a sphere planet. After buildings are placed from JSON, the
 * planet's "arena" section adds team respawn points and boss monsters. Each boss gets waypoints
 * along the road whose first cell lies nearest to it. When this client makes decisions, main bases
 * and towers get a kill handler that activates a main base. Gates are carved at pentagon cells by
 * turning a run of wall segments into a gate slot; each gate then takes the team of its nearer
 * base and gets a trigger box. The planet JSON always comes from the Planet_Arena scene, whatever
 * is passed in.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BuildingManagerSphereArena : BuildingManager
{
	/// <summary>
	/// Set in Start from the game manager's arena manager; respawn points, the asset bundle and
	/// camera control go through it.
	/// </summary>
	private ArenaManagerMOBA m_ArenaManagerMoba;

	/// <summary>
	/// Indexed by main-base level minus one, so levels 1 and 2 fill the two slots.
	/// </summary>
	private MOBA_MainBase[] m_MainBases = new MOBA_MainBase[2];

	#region VIRTUALS
	protected override void MeshWasGenerated()
	{
		// The arena asset bundle is registered before buildings are pre-constructed, since boss
		// prefabs are later loaded from it.
		PrefabManager.m_Instance.AddPrefabGroupLink(m_ArenaManagerMoba.m_AssetsBundle, false, null);

		PreConstructMinesAndBuildings();
	}
	#endregion

	#region BOSS_MOBS

	private void FindClosestRoad(MOBA_Monster mob)
	{
		int index = 0;
		float minSqrMagnitude = float.MaxValue;
        for (int i = 0; i < m_HexGrid.m_AllPaths.Count; i++)
        {
            // Compares squared distances from the mob to the first cell of each path; index starts
            // at 0 and moves only to a strictly closer path.
            float newSqr = (GetPosition(m_HexGrid.m_AllPaths[i].m_Path[0]) - mob.GetLocalPosition()).sqrMagnitude;
            if (newSqr < minSqrMagnitude)
            {
                minSqrMagnitude = newSqr;
                index = i;
            }
        }
		HexGridSphereWithSkirts.PathInfo path = m_HexGrid.m_AllPaths[index];
		// Every cell of the chosen path becomes a waypoint position, in path order.
		mob.m_WayPoints = new Vector3[path.m_Path.Count];
		for (int j = 0; j < path.m_Path.Count; j++)
		{
			mob.m_WayPoints[j] = GetPosition(path.m_Path[j]);
		}
	}


	private void PrepareArenaStuffForThePlanet()
	{
		if (m_PlanetJson.ContainsKey("arena"))
		{
			Dictionary<string, SimpleJSONExt.JSONNode> dictArena = m_PlanetJson["arena"].AsObject.GetDictionary();
			foreach (KeyValuePair<string, SimpleJSONExt.JSONNode> arenaEntry in dictArena)
			{
                HexGridFlatModel.SpecialPointType type = EnumHelper.ParseEnum<HexGridFlatModel.SpecialPointType>(arenaEntry.Value["type"]);
                HexGridSphere.PointInfo info = m_MyGameManager.m_BuildingManager.m_HexGrid.GetHexForKey(arenaEntry.Value["x"].AsInt);
                switch (type)
				{

					case HexGridFlatModel.SpecialPointType.Team_Respawn:
                        // "team" is stored as the integer value of MobTag.
                        BaseObject.MobTag team = (BaseObject.MobTag)arenaEntry.Value["team"].AsInt;
                        m_ArenaManagerMoba.AddRespawnPoint(team, GetPosition(info));
						break;
					case HexGridFlatModel.SpecialPointType.Boss_Respawn:
						// The prefab name is "Boss_" plus the team number, e.g. team 1 gives
						// Boss_1.
						string bossName = "Boss_" + arenaEntry.Value["team"].AsInt;

						GameObject bossPrefab = PrefabManager.GetInstantiatedPrefab(m_ArenaManagerMoba.m_AssetsBundle, bossName, null);

						// An empty parent carries the MOBA_Monster component, and the boss prefab
						// becomes its visual child at zero offset and unit scale.
						GameObject monsterPrefab = new GameObject();
						Transform monsterTransform = monsterPrefab.transform;

						Transform tr = bossPrefab.transform;
						tr.parent = monsterTransform;
						tr.localPosition = Vector3.zero;
						tr.localRotation = Quaternion.identity;
						tr.localScale = Vector3.one;

						MOBA_Monster mob = monsterPrefab.AddComponent<MOBA_Monster>();

						mob.m_MyGameManager = m_MyGameManager;

						mob.m_Transform.parent = m_MyGameManager.m_Transform;
						mob.m_Transform.localPosition = GetPosition(info);
						// Up points away from the sphere centre.
						mob.m_Transform.up = mob.m_Transform.localPosition.normalized;

						FindClosestRoad(mob);

                        // The arena entry key is parsed as the boss's ushort instance id.
                        mob.m_InstanceId = UInt16.Parse(arenaEntry.Key);
                        // Bosses go on Team3, apart from both player teams.
                        mob.mobTag = BaseObject.MobTag.Team3;
                        mob.m_RealGameObject = bossPrefab;
						break;
					
				}
			}
			// Runs once all respawn points from the arena section have been added.
			m_MyGameManager.MakeRessurectionAngelsFromRespPoints();
		}

        m_ArenaManagerMoba.PrepareCameraControl();


        //for all buildings find MainBases and towers
        if (m_MyGameManager.IsResponsibleForDecisions())
        {
			foreach (KeyValuePair<ushort, BuildingBase> kvp in m_AllBuildings)
			{
				switch (kvp.Value.m_BuildingType)
				{
					case BuildingType.MOBA_Base:
						kvp.Value.m_MobWasKilled += BuildingWasDestroyed;
						// A main base's level doubles as its team number, e.g. a level-2 base goes
						// into slot 1.
						m_MainBases[kvp.Value.m_Level - 1] = kvp.Value as MOBA_MainBase;
						break;

					case BuildingType.MOBA_Tower:
						kvp.Value.m_MobWasKilled += BuildingWasDestroyed;
						break;

					default: break;
				}
			}
		}
    }
	#endregion

	private void BuildingWasDestroyed(BaseObject obj)
	{
		// The destroyed building's team tag picks the main base of the same team, which is
		// activated once and stays active.
		MOBA_MainBase baseObj = m_MainBases[(int)obj.mobTag - 1];
		if(!baseObj.m_Activated)
		{
			baseObj.m_Activated = true;
		}
	}

	#region GATES
	protected override void CreateGates(int buildingsLevel = 0)
	{
		List<int> availableCells = GetAvailableCells();
		for (int i = 0; i < availableCells.Count; i++)
		{
			HexGridSphereWithSkirts.PointInfoSkirt point = m_HexGrid.GetHexForKey(availableCells[i]) as HexGridSphereWithSkirts.PointInfoSkirt;
			// Only pentagon cells, with five corner points, get gates.
			if (point.m_PointsCount == 5) // choose all pentagons
			{
				// this can be made simpliest and faster if we do not need to remove gates walls (all pentagon points have to belong the same walls). For now this case is more universal
				int startIndex = 0, endIndex = 0;
				// If corner 0 already starts a wall, the run may wrap around, so the search goes
				// backward to the first corner without a wall.
				if (m_WallsFromPoint.ContainsKey(point.m_PointsKeys[0]))
				{
					//find first wall
					for (int j = point.m_PointsCount - 1; j >= 0; j--)
					{
						if (!m_WallsFromPoint.ContainsKey(point.m_PointsKeys[j]))
						{
							// The corner after the gap starts the run; e.g. with walls from
							// corners 3, 4, 0 and 1, the search stops at 2 and startIndex becomes
							// 3.
							startIndex = (j + 1) % point.m_PointsCount;
							break;
						}
					}
				}
				else
				{
					//find wall from begin
					for (int j = 0; j < point.m_PointsCount; j++)
					{
						// Otherwise the first corner that starts a wall also starts the run.
						if (m_WallsFromPoint.ContainsKey(point.m_PointsKeys[j]))
						{
							startIndex = j;
							break;
						}
					}
				}

				//find last existing wall
				for (int j = 1; j < point.m_PointsCount; j++)
				{
					// Walks forward from the start corner until a corner with no wall; the corner
					// before it ends the run, and if every corner has a wall, endIndex stays 0.
					int cached = (startIndex + j) % point.m_PointsCount;
					if (!m_WallsFromPoint.ContainsKey(point.m_PointsKeys[cached]))
					{
						// Adding the count before subtracting one keeps the index non-negative,
						// e.g. cached 0 with 5 corners gives 4.
						endIndex = (cached + point.m_PointsCount - 1) % point.m_PointsCount;
						break;
					}
				}

				// The slot is keyed by the end corner and spans from the end corner to the start
				// corner.
				m_HexForGates.Add(point.m_PointsKeys[endIndex], new WallInfo()
				{
					m_Wall = null,
					m_ToKey = point.m_PointsKeys[startIndex],
					m_FromKey = point.m_PointsKeys[endIndex],
					m_CellKey = 0,
					m_ToPoint = Vector3.zero,
					m_FromPoint = Vector3.zero,
					m_CellKeyForward = 0
				});

				// The corner after the start is shared by the run's first two walls, whose objects
				// go back to the prefab buffer.
				int key = point.m_PointsKeys[(startIndex + 1) % point.m_PointsCount];
				WallInfo wall1 = m_WallsToPoint[key];
				WallInfo wall2 = m_WallsFromPoint[key];

				PrefabsBuffer.LetPrefabGo(wall1.m_Wall);
				PrefabsBuffer.LetPrefabGo(wall2.m_Wall);
			}
		}
		// Base gate creation runs only after every pentagon slot is in m_HexForGates.
		base.CreateGates();

		// MOBA bases are collected into two slots in the map's enumeration order.
		BuildingBase[] bases = new BuildingBase[2];
		int index = 0;
		foreach (KeyValuePair<ushort, BuildingBase> kvp in m_AllBuildings)
		{
			if (kvp.Value.m_BuildingType == BuildingType.MOBA_Base)
			{
				bases[index++] = kvp.Value;
			}
		}

		foreach (KeyValuePair<ushort, BuildingBase> kvp in m_AllBuildings)
		{
			if (kvp.Value.m_BuildingType == BuildingType.Gates)
			{
				//calculate nearest bases
				Vector3 delta = bases[0].GetLocalPosition() - kvp.Value.GetLocalPosition();
				float first = delta.sqrMagnitude;
				float second = (bases[1].GetLocalPosition() - kvp.Value.GetLocalPosition()).sqrMagnitude;
				// The nearer base's level becomes the gate's team tag.
				kvp.Value.mobTag = first < second ? (BaseObject.MobTag)bases[0].m_Level : (BaseObject.MobTag)bases[1].m_Level;
				// A trigger box named after the team is parented to the game manager at the gate's
				// build position and rotation.
				GameObject box = new GameObject("Heal " + kvp.Value.mobTag);
				Transform t = box.transform;
				t.parent = m_MyGameManager.m_Transform;
				t.localPosition = kvp.Value.m_BuildPosition.m_Position;
				t.localRotation = kvp.Value.m_BuildPosition.m_LocalRotation;

				BoxCollider collider = box.AddComponent<BoxCollider>();
				// In the gate's local axes the box is offset 7 units to one side and spans 14 by
				// 10 by 22.
				collider.center = new Vector3(-7, 3, 0);
				collider.size = new Vector3(14, 10, 22);
                collider.isTrigger = true;
            }
		}
	}

	public override float GetGatesSize()
	{
		return 15f;
	}
	#endregion

	#region Instanciate_Start_End
	protected override void PlaceBuildingsFromJson()
	{
		base.PlaceBuildingsFromJson();
		// Arena setup reads the placed buildings, so it runs after the base placement.
		PrepareArenaStuffForThePlanet();
	}

	protected override void Start()
	{
		base.Start();
		m_ArenaManagerMoba = m_MyGameManager.m_ArenaManager as ArenaManagerMOBA;
	}

	public override void PreparePlanetFromJson(SimpleJSONExt.JSONClass json, DorsaLor.Info.PlayerInfo info = null)
	{
		// Ignores both arguments and loads the planet from the Planet_Arena scene with no player
		// info.
		base.PreparePlanetFromJson(SceneLoader.GetPlanetArenaScene("Planet_Arena"), null);
	}
	#endregion
}
