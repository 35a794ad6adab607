/*
 * Builds and runs the arena map on the shared scene building manager. PreWallsLogic calls the base
 * step first. It then places houses from the flat hex model, records both team bases, hooks tower
 * and base deaths, and spawns goblin bases, train stations and flag turtles. Last, it saves the
 * map's last instance id and waits on the arena manager. CreateEnvironment places rock prefabs on
 * tree cells, with random picks seeded from the arena's environment generation time. Gates become
 * undamageable heal areas owned by the nearer spawn's team. Tower zone markers come from the arena
 * info's "zones" string once the local player is initialised or a spectator joins, and they are
 * toggled or released as towers change state or fall.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSONExt;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using DorsaLor.Info;
using DorsaLor.Shop;
using Random = UnityEngine.Random;

public class BuildingManagerArena : BuildingManagerScene
{
	/// <summary>
	/// Marker objects for one building key: m_NormalState objects are active while m_IsNormalState
	/// is true, m_SecondState objects while it is false.
	/// </summary>
	private class TowerZone
	{
		public bool m_IsNormalState = true;
		public List<GameObject> m_SecondState = new List<GameObject>();
		public List<GameObject> m_NormalState = new List<GameObject>();
	}

	/// <summary>
	/// Instance count saved at the end of PreWallsLogic; CheckInstanceIds resets the game counter
	/// to it and RemoveObjectsWithReuse destroys every object with a higher id.
	/// </summary>
	private ushort m_LastIstanceId_Map;

	private bool m_EnvironmentCreated;

	/// <summary>
	/// PreWallsLogic fills slot m_MobTag - 1, so tag 1 lands in slot 0 and tag 2 in slot 1; readers
	/// go through the ArenaManager friend or enemy tag order.
	/// </summary>
	private BuildingBase[] m_Bases = new BuildingBase[2];

	/// <summary>
	/// Keyed by the building's cell key, as read from the arena info zones and from
	/// m_BuildPosition.m_Key.
	/// </summary>
	private Dictionary<int, TowerZone> m_AllAreaZones = new Dictionary<int, TowerZone>();

	/// <summary>
	/// Each gate's heal area with its gate, kept so PrepareForReuse can recreate the heal regions
	/// with the gate's tag.
	/// </summary>
	private Dictionary<PrefabBufferAdvanced.PrefabInfoAreaSpell, BuildingBase> m_HealAreas = new Dictionary<PrefabBufferAdvanced.PrefabInfoAreaSpell, BuildingBase>();

	public override void ApplyInitialCamera(GamePlayer player)
	{
		// Both directions below use the first point of each respawn list, so an empty first list
		// is logged, reported to Crashlytics, and leaves the camera unchanged.
		if (m_MyGameManager.m_ArenaManager.m_RespawnPoints[0].Count == 0)
		{
			Debug.LogError("ApplyInitialCamera: Something went wrong:" + m_MyGameManager.GetLevelName() + ";" + m_MyGameManager.m_ArenaManager.enabled);
			Fabric.Crashlytics.Crashlytics.RecordCustomException("ApplyInitialCamera", "Scene: " + m_MyGameManager.GetLevelName() + ";" + m_MyGameManager.m_ArenaManager.enabled, Environment.StackTrace);
			return;
		}
		Vector3 toEnemy;
		// For Team1 the vector runs from the first list's spawn to the second's; any other tag
		// reverses it.
		if (player.mobTag == BaseObject.MobTag.Team1)
		{
			toEnemy = m_MyGameManager.m_ArenaManager.m_RespawnPoints[1][0] - m_MyGameManager.m_ArenaManager.m_RespawnPoints[0][0];
		}
		else
		{
			toEnemy = -(m_MyGameManager.m_ArenaManager.m_RespawnPoints[1][0] - m_MyGameManager.m_ArenaManager.m_RespawnPoints[0][0]);
		}
		// A negative dot means the camera's right vector points away from that direction, e.g.
		// toEnemy (10,0,0) against right (-1,0,0) gives -10, so the camera turns half around.
		float rightDot = Vector3.Dot(toEnemy, player.m_VectorRight);
		if (rightDot < 0f)
		{
			player.RotateCameraHalfTurn(180f);
		}
	}

	/// <summary>
	/// Prefers the enemy base of the winning team; when that slot is empty, it falls back to the
	/// first FlagTurtle whose flag carries the winning tag, and otherwise returns null.
	/// </summary>
	public Transform GetVictoryTransform(BaseObject.MobTag victoryTeam)
	{
		BuildingBase enemyBase = GetEnemyBase(victoryTeam);
		if (enemyBase != null)
		{
			return enemyBase.m_Transform;
		}
		List<ArenaObject> allArenaObjects = m_MyGameManager.m_ArenaManager.GetAllArenaObjects();
		for (int i = 0; i < allArenaObjects.Count; i++)
		{
			if (allArenaObjects[i] is FlagTurtle && (allArenaObjects[i] as FlagTurtle).m_Flag.m_FlagTag == victoryTeam)
			{
				return allArenaObjects[i].m_Transform;
			}
		}
		return null;
	}

	public BuildingBase GetMyBase(BaseObject.MobTag team)
	{
		return m_Bases[ArenaManager.GetFriendTagOrder(team)];
	}

	public override bool IsCellRoad(int key)
	{
		return m_HexGrid.m_Roads.ContainsKey(key);
	}

	public BuildingBase GetEnemyBase(BaseObject.MobTag team)
	{
		return m_Bases[ArenaManager.GetEnemyTagOrder(team)];
	}

	public Vector3 GetEnemyBaseLocation(BaseObject.MobTag team)
	{
		return m_Bases[ArenaManager.GetEnemyTagOrder(team)].GetLocalPosition();
	}

	public override void PreparePlanetFromJson(JSONClass json, PlayerInfo info = null)
	{
	}

	/// <summary>
	/// Refills the bag with 1 to 20, the rock variant ids drawn by CreateEnvironment.
	/// </summary>
	private void FillNewGroups(List<int> list)
	{
		for (int i = 1; i <= 20; i++)
		{
			list.Add(i);
		}
	}

	public override void CreateEnvironment()
	{
		// Runs once per manager; later calls return at once.
		if (m_EnvironmentCreated)
			return;
		m_EnvironmentCreated = true;

		List<int> itemsInGroup = new List<int>(20);
		// Если почему-то сервер не определил время генерации. Такого не должно быть никогда
		if (m_MyGameManager.m_ArenaManager.m_EnvironmentGenerationTime == 0)
			m_MyGameManager.m_ArenaManager.m_EnvironmentGenerationTime = m_MyGameManager.m_ArenaManager.m_ArenaStartTime;
		SunnyRandom.seed = m_MyGameManager.m_ArenaManager.m_EnvironmentGenerationTime;
		for (int i = 0; i < m_HexGrid.m_CellsWithTrees.Count; i++)
		{
			HexGridSphere.PointInfo point = m_HexGrid.GetHexForKey(m_HexGrid.m_CellsWithTrees[i]);

			// Works as a bag: a drawn id is removed and the bag is refilled only when empty, so no
			// variant repeats within one bag. For example, 45 tree cells use all 20 twice and then
			// 5 distinct ones from a third bag.
			if (itemsInGroup.Count == 0)
			{
				FillNewGroups(itemsInGroup);
			}
			int groupId = (int)SunnyRandom.GetRandom(0, itemsInGroup.Count);

			int prefabId = itemsInGroup[groupId];
			itemsInGroup.RemoveAt(groupId);
			GameObject obj = PrefabManager.GetRocksPrefabLR(prefabId, GetSkin(BuildingManager.SkinType.Planet));
			Transform objTransform = obj.transform;
			objTransform.parent = m_Transform;

			BuildingPosition bPosition = new BuildingPosition(point.m_MyKey, GetPosition, GetRotation, 0);
			objTransform.localPosition = bPosition.m_Position;
			objTransform.localRotation = bPosition.m_LocalRotation;
			objTransform.localScale = Vector3.one;

			AddTreeForTrace(point.m_MyKey, obj, bPosition);
			PutMaskForTheEnvGroup(bPosition, prefabId);
		}
		// Applied once, after every rock has put its group mask.
		UpdateAllMasks();

		// Tells the arena manager the map is done, after every rock is placed and masked.
		m_MyGameManager.m_ArenaManager.MapWasFullyInitialized();
	}

	public override void CheckInstanceIds()
	{
		base.CheckInstanceIds();
		m_MyGameManager.SetInstanceCount(m_LastIstanceId_Map);
	}

	public override void RemoveObjectsWithReuse()
	{
		// Map objects keep ids up to m_LastIstanceId_Map; with a saved value of 120, object 120
		// stays and 121 is destroyed.
		foreach (KeyValuePair<ushort, BaseObject> allObject in m_MyGameManager.m_AllObjects)
		{
			if (allObject.Key > m_LastIstanceId_Map)
			{
				allObject.Value.DestroyObject();
			}
		}
	}

	private void TowerWasDestroyed(BaseObject obj)
	{
		// The zone markers are released before the arena manager learns of the loss.
		RemoveZone(obj);
		m_MyGameManager.m_ArenaManager.ArenaTowerWasDestroyed(obj);
	}

	private void BaseWasDestroyed(BaseObject obj)
	{
		RemoveZone(obj);
		m_MyGameManager.m_ArenaManager.ArenaBaseWasDestroyed(obj);
	}

	public override void PrepareForReuse()
	{
		base.PrepareForReuse();
		// Uses the gate's current tag, so a gate's heal region is rebuilt for the team that holds
		// it now.
		foreach (KeyValuePair<PrefabBufferAdvanced.PrefabInfoAreaSpell, BuildingBase> healArea in m_HealAreas)
		{
			m_MyGameManager.m_ZeroPlayer.CreateHealRegion(healArea.Key, healArea.Value.mobTag);
		}
	}

	protected override BaseObject.MobTag GetTagByPosition(Vector3 pos)
	{
		// Squared distances keep the same order as real ones, so no square root is needed. At
		// distance 3 from the first spawn (9) and 4 from the second (16), the result is Team1; a
		// tie gives Team2.
		float firstSpawnSqrDistance = (m_MyGameManager.m_ArenaManager.m_RespawnPoints[0][0] - pos).sqrMagnitude;
		float secondSpawnSqrDistance = (m_MyGameManager.m_ArenaManager.m_RespawnPoints[1][0] - pos).sqrMagnitude;
		return (firstSpawnSqrDistance < secondSpawnSqrDistance) ? BaseObject.MobTag.Team1 : BaseObject.MobTag.Team2;
	}

	protected override void ApplyAnythingToGates(BuildingGate gate)
	{
		base.ApplyAnythingToGates(gate);
		gate.mobTag = GetTagByPosition(gate.GetLocalPosition());
		gate.m_CanBeDamaged = false;
		// The heal area is parented to the gate at its origin with identity rotation and unit
		// scale, then registered for the gate's team.
		PrefabBufferAdvanced.PrefabInfoAreaSpell instantiatedSpellArea = PrefabBufferAdvanced.GetInstantiatedSpellArea(PrefabSpellsCommon.HealArea, null, null);
		Transform transform = instantiatedSpellArea.m_Transform;
		transform.parent = gate.m_Transform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		m_MyGameManager.m_ZeroPlayer.CreateHealRegion(instantiatedSpellArea, gate.mobTag);
		m_HealAreas.Add(instantiatedSpellArea, gate);
	}

	protected override void PreWallsLogic(int level)
	{
		base.PreWallsLogic(level);
		HexGridFlatModel hexGridFlatModel = m_HexGrid as HexGridFlatModel;
		BuildingBase buildingBase = null;
		foreach (KeyValuePair<int, HexGridFlatModel.HexBuildingType> allHouse in hexGridFlatModel.m_AllHouses)
		{
			BuildingPosition bPosition = new BuildingPosition(allHouse.Key, GetPosition, GetRotation);
			// Buildings are built one level above the given wall level, each with a fresh instance
			// id from the game manager.
			BuildingsInfo.BuildingInfoCommon infoForLevel = BuildingsInfo.GetInfoForLevel(allHouse.Value.m_Type, level + 1);
			BuildingBase building = ConstructBuildingInPosition(infoForLevel, bPosition, m_MyGameManager.RequestInstanceId(), true);
			building.mobTag = (BaseObject.MobTag)allHouse.Value.m_MobTag;
			// Team_Boss and MOBA_Base both fill a base slot, but only MOBA_Base gets the destroy
			// handler; towers get their own handler and a mask.
			switch (allHouse.Value.m_Type)
			{
				case BuildingType.Team_Boss:
					m_Bases[allHouse.Value.m_MobTag - 1] = building;
					break;
				case BuildingType.MOBA_Base:
					m_Bases[allHouse.Value.m_MobTag - 1] = building;
					building.m_MobWasKilled += BaseWasDestroyed;
					break;
				case BuildingType.MOBA_Tower:
					building.m_MobWasKilled += TowerWasDestroyed;
					PutMaskForBuilding(building);
					break;
			}
			// The first building made is the one later passed to WaitForEverythingToPrepare.
			if (buildingBase == null && building != null)
			{
				buildingBase = building;
			}
			AddFlagToCells(allHouse.Key, c_CellBuilding);
		}
		// When a first base exists, the two bases are turned to face each other.
		if (m_Bases[0] != null)
		{
			m_Bases[0].m_Transform.LookAt(m_Bases[1].GetLocalPosition());
			m_Bases[1].m_Transform.LookAt(m_Bases[0].m_Transform);
		}
		Train_StationStart train_StationStart = null;
		TurtlesLogic turtlesLogic = null;
		foreach (KeyValuePair<int, HexGridFlatModel.HouseType> allPoint in hexGridFlatModel.m_AllPoints)
		{
			switch (allPoint.Value.m_Type)
			{
				case HexGridFlatModel.SpecialPointType.Goblin_Base:
					{
						GameObject goblinBase = PrefabManager.GetBuildingPrefab(StringBuffer.GetStringFromEnum(allPoint.Value.m_Type));
						BuildingPosition goblinBasePosition = new BuildingPosition(allPoint.Key, GetPosition, GetRotation, allPoint.Value.m_Level - 1);
						Transform goblinBaseTransform = goblinBase.transform;
						goblinBaseTransform.parent = m_Transform;
						goblinBaseTransform.localPosition = goblinBasePosition.m_Position;
						goblinBaseTransform.localRotation = goblinBasePosition.m_LocalRotation;
						goblinBaseTransform.Rotate(0f, -30f, 0f);
						AddFlagToCells(allPoint.Key, c_CellBuilding);
						ArenaObject arenaObject = goblinBase.GetComponent<ArenaObject>();
						if (arenaObject != null)
						{
							m_MyGameManager.m_ArenaManager.AddArenaObject(arenaObject, allPoint.Key);
						}
						else
						{
							Debug.LogWarning("No Arena Object for " + goblinBase);
						}
						break;
					}
				case HexGridFlatModel.SpecialPointType.Station_Start:
					{
						GameObject startStation = PrefabManager.GetBuildingPrefab(StringBuffer.GetStringFromEnum(allPoint.Value.m_Type));
						train_StationStart = startStation.GetComponent<Train_StationStart>();
						// Every base slot's death is forwarded to the start station's
						// BossWasKilled.
						train_StationStart.InitStation(m_HexGrid, allPoint.Key, this);
						for (int i = 0; i < m_Bases.Length; i++)
						{
							m_Bases[i].m_MobWasKilled += train_StationStart.BossWasKilled;
						}
						ArenaObject arenaObject = startStation.GetComponent<ArenaObject>();
						if (arenaObject != null)
						{
							m_MyGameManager.m_ArenaManager.AddArenaObject(arenaObject, allPoint.Key);
						}
						else
						{
							Debug.LogWarning("No Arena Object for " + startStation);
						}
						break;
					}
				case HexGridFlatModel.SpecialPointType.Flag:
					{
						GameObject turtleObject = PrefabManager.GetInstantiatedPrefab(PrefabArenaStuff.FlagTurtle);
						CollidersLayerHelper.SetArenaObjectLayerForObject(turtleObject);
						// The point's level picks the flag prefab by name after "Team", and, minus
						// one, is also passed to BuildingPosition.
						GameObject flagObject = PrefabManager.GetBuildingPrefab(StringBuffer.GetStringFromEnum(allPoint.Value.m_Type) + "Team" + allPoint.Value.m_Level);
						BuildingPosition flagPosition = new BuildingPosition(allPoint.Key, GetPosition, GetRotation, allPoint.Value.m_Level - 1);
						Transform turtleTransform = turtleObject.transform;
						turtleTransform.parent = m_Transform;
						turtleTransform.localPosition = flagPosition.m_Position;
						turtleTransform.localRotation = flagPosition.m_LocalRotation;
						turtleTransform.Rotate(0f, -30f, 0f);
						Transform flagTransform = flagObject.transform;
						flagTransform.parent = turtleTransform;
						flagTransform.localPosition = Vector3.zero;
						flagTransform.localRotation = Quaternion.identity;
						ArenaFlag arenaFlag = flagObject.GetComponent<ArenaFlag>();
						FlagTurtle flagTurtle = null;
						// The turtle follows the first path in m_AllPaths that begins at this
						// flag's cell. Without one, it is logged and the rest of this flag's setup
						// is skipped.
						for (int j = 0; j < m_HexGrid.m_AllPaths.Count; j++)
						{
							List<int> path = m_HexGrid.m_AllPaths[j].m_Path;
							if (path[0] == allPoint.Key)
							{
								flagTurtle = turtleObject.GetComponent<FlagTurtle>();
								flagTurtle.InitTurtle(path, m_HexGrid, 0f, arenaFlag);
								break;
							}
						}
						if (flagTurtle == null)
						{
							Debug.LogError("NO Path for turtle!");
							break;
						}
						// One TurtlesLogic serves all flags: it is made for the first flag,
						// subscribed to flag captures, and each later turtle is added to it.
						if (turtlesLogic == null)
						{
							GameObject turtlesLogicObject = PrefabManager.GetInstantiatedPrefab(PrefabArenaStuff.TurtlesLogic);
							turtlesLogic = turtlesLogicObject.GetComponent<TurtlesLogic>();
							turtlesLogic.InitTurtles();
							Transform turtlesLogicTransform = turtlesLogicObject.transform;
							turtlesLogicTransform.parent = m_Transform;
							m_MyGameManager.m_EventManager.m_PlayerCapturedTheFlag += turtlesLogic.OnArenaFlagWasCaptured;
						}
						turtlesLogic.AddTurtle(flagTurtle);
						GameObject turtleModel = PrefabManager.GetInstantiatedPrefab(PrefabArenaStuff.FlagTurtle_Model);
						flagTurtle.SetRealBody(turtleModel);
						m_MyGameManager.m_ArenaManager.AddArenaObject(turtlesLogic, allPoint.Key);
						m_MyGameManager.m_ArenaManager.AddArenaObject(flagTurtle, allPoint.Key);
						m_MyGameManager.m_ArenaManager.AddArenaObject(arenaFlag, allPoint.Key);
						break;
					}
			}
		}
		// This second pass runs after all points, so whatever the dictionary order, the start
		// station from the first pass exists before finish stations are attached to it.
		foreach (KeyValuePair<int, HexGridFlatModel.HouseType> point in hexGridFlatModel.m_AllPoints)
		{
			if (point.Value.m_Type != HexGridFlatModel.SpecialPointType.Station_Finish)
			{
				continue;
			}
			GameObject finishStation = PrefabManager.GetBuildingPrefab(StringBuffer.GetStringFromEnum(point.Value.m_Type));
			finishStation.transform.parent = m_Transform;
			Train_StationFinish stationFinish = finishStation.GetComponent<Train_StationFinish>();
			stationFinish.InitStation(m_HexGrid, point.Key, this);
			train_StationStart.AddFinishPoint(stationFinish);
		}
		// The hex grid material and camera background come from the arena's planet skin, and scene
		// fog is turned off.
		m_HexGrid.GetComponent<MeshRenderer>().sharedMaterial = PrefabManager.GetPlanetMat(GetSkin(BuildingManager.SkinType.Planet));
		string skinRealName = GetSkinRealName(BuildingManager.SkinType.Planet);
		PlanetSkinInfo planetSkinByName = ShopParameters.GetPlanetSkinByName(skinRealName);
		RenderSettings.fog = false;
		CameraTracker.m_Camera.backgroundColor = planetSkinByName.CameraColor;
		// Zone markers need the local player to pick friend or enemy prefabs, so they wait for
		// player init.
		m_MyGameManager.m_EventManager.m_PlayerInit += PrepareAreaZones;
		CreateCollidersForMountains(null);
		// Taken after every map object has its id.
		m_LastIstanceId_Map = m_MyGameManager.GetInstanceCount();
		StartCoroutine((m_MyGameManager.m_ArenaManager as ArenaManagerHex).WaitForEverythingToPrepare(buildingBase));
	}

	public void SpectatorCameIn()
	{
		// Spectators build the zones directly; PrepareAreaZones does not read its argument.
		PrepareAreaZones(null);
	}

	public void ChangeZoneColor(BaseObject building, bool normal)
	{
		int key = building.m_BuildPosition.m_Key;
		// Does nothing when the key is not tracked or is already in the asked state. Passing true
		// shows the normal objects and hides the second ones.
		if (m_AllAreaZones.ContainsKey(key) && m_AllAreaZones[key].m_IsNormalState != normal)
		{
			m_AllAreaZones[key].m_IsNormalState = normal;
			List<GameObject> second = m_AllAreaZones[key].m_SecondState;
			for (int i = 0; i < second.Count; i++)
			{
				second[i].SetActive(!m_AllAreaZones[key].m_IsNormalState);
			}
			second = m_AllAreaZones[key].m_NormalState;
			for (int j = 0; j < second.Count; j++)
			{
				second[j].SetActive(m_AllAreaZones[key].m_IsNormalState);
			}
		}
	}

	private void RemoveZone(BaseObject building)
	{
		// Every marker of both states goes back to the prefab buffer, and the key is dropped.
		int key = building.m_BuildPosition.m_Key;
		if (m_AllAreaZones.ContainsKey(key))
		{
			List<GameObject> normalState = m_AllAreaZones[key].m_NormalState;
			for (int i = 0; i < normalState.Count; i++)
			{
				PrefabsBuffer.LetPrefabGo(normalState[i]);
			}
			normalState = m_AllAreaZones[key].m_SecondState;
			for (int j = 0; j < normalState.Count; j++)
			{
				PrefabsBuffer.LetPrefabGo(normalState[j]);
			}
			m_AllAreaZones.Remove(key);
		}
	}

	private void PrepareAreaZones(PlayerInfo playerInfo)
	{
		// The handler removes itself first, so each subscription builds markers once.
		m_MyGameManager.m_EventManager.m_PlayerInit -= PrepareAreaZones;
		GamePlayer myPlayer = m_MyGameManager.m_MyPlayer;
		JSONClass asObject = ArenasInfo.GetArenaInfo(m_MyGameManager.GetLevelName()).AsObject;
		if (!asObject.ContainsKey("zones"))
		{
			return;
		}
		// Lifts markers slightly above the building origin.
		Vector3 zoneOffset = new Vector3(0f, 0.05f, 0f);
		// The format is "key:angle,angle;key:angle". For example, "57:0,120" puts two markers on
		// the building at cell 57, with yaw 0 and 120.
		string zones = (string)asObject["zones"];
		string[] zoneEntries = zones.Split(';');
		for (int i = 0; i < zoneEntries.Length; i++)
		{
			string[] keyAndAngles = zoneEntries[i].Split(':');
			int buildingKey;
			if (!int.TryParse(keyAndAngles[0], out buildingKey))
			{
				Debug.LogError("couldn't parse key to int " + keyAndAngles[0]);
				continue;
			}
			TowerZone towerZone = new TowerZone();
			m_AllAreaZones.Add(buildingKey, towerZone);
			string[] angles = keyAndAngles[1].Split(',');
			for (int j = 0; j < angles.Length; j++)
			{
				if (!int.TryParse(angles[j], out int angle))
				{
					Debug.LogError("couldn't parse angle to int " + angles[j]);
					continue;
				}
				BaseObject buildingAtPosition = GetBuildingAtPosition(buildingKey);
				if (buildingAtPosition == null)
				{
					Debug.LogError("No building at key " + buildingKey);
					continue;
				}
				GameObject clientOnlyPrefab;
				Transform transform;
				// A friendly building gets one friend marker per angle. An enemy one gets a hidden
				// enemy marker in the second state and a danger marker in the normal state.
				if (m_MyGameManager.IsMyFriend(myPlayer, buildingAtPosition.mobTag))
				{
					clientOnlyPrefab = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.ZoneFriend);
				}
				else
				{
					clientOnlyPrefab = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.ZoneEnemy);
					transform = clientOnlyPrefab.transform;
					transform.parent = buildingAtPosition.m_Transform;
					transform.localEulerAngles = new Vector3(0f, angle, 0f);
					transform.localPosition = zoneOffset;
					transform.localScale = Vector3.one;
					towerZone.m_SecondState.Add(clientOnlyPrefab);
					clientOnlyPrefab.SetActive(value: false);
					clientOnlyPrefab = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.ZoneDanger);
				}
				transform = clientOnlyPrefab.transform;
				transform.parent = buildingAtPosition.m_Transform;
				transform.localEulerAngles = new Vector3(0f, angle, 0f);
				transform.localPosition = zoneOffset;
				transform.localScale = Vector3.one;
				towerZone.m_NormalState.Add(clientOnlyPrefab);
			}
		}
	}

	public override string GetSkinRealName(BuildingManager.SkinType type)
	{
		// Only the planet skin is read, from the arena info's "skin" field; any other type, or
		// missing arena info, gives null.
		if (type == BuildingManager.SkinType.Planet)
		{
			JSONNode arenaInfo = ArenasInfo.GetArenaInfo(m_MyGameManager.GetLevelName());
			if (arenaInfo != null)
			{
				return arenaInfo["skin"];
			}
		}
		return null;
	}

	public override void CreateCollidersForMountains(JSONArray jArr)
	{
		GameObject obj = new GameObject();
		Transform objT = obj.transform;
		Transform mT = m_HexGrid.transform;
		objT.parent = mT.parent;
		objT.localPosition = Vector3.zero;
		// The holder is scaled by the planet radius, so hex centre points and m_Sphere_R act as
		// unit-radius values. offH is 1.5 divided by the radius, so with radius 60 it is 0.025
		// local, or 1.5 world units.
		objT.localScale = Vector3.one * m_HexGrid.m_PlanetRadius;
		float offH = 1.5f / m_HexGrid.m_PlanetRadius;
		Dictionary<int, HexGridSphere.PointInfo> allHexes = m_HexGrid.GetAllHexes();
		foreach (KeyValuePair<int, HexGridSphere.PointInfo> hNextPoint in allHexes)
		{
			// Every hex must be a PointInfoSkirt, or the cast throws InvalidCastException; only
			// hexes with positive height get a collider.
			var pointInfo = (HexGridSphereWithSkirts.PointInfoSkirt) hNextPoint.Value;
			if (pointInfo.m_HexHeight > 0)
			{
				SphereCollider collider = obj.AddComponent<SphereCollider>();
				collider.center = hNextPoint.Value.m_CenterPoint + Vector3.up*offH;
				collider.radius = m_HexGrid.m_Sphere_R;
			}
		}
	}
}
