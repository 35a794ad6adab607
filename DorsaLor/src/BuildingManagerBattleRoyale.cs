/*
 * Loads the battle royale planet in steps. Start waits until the game is ready to prepare planet
 * assets, then waits again to load the planet JSON, whose landscape goes to the editable hex grid.
 * Once the mesh is built, PreConstructMinesAndBuildings runs. PlaceBuildingsFromJson then builds
 * each JSON building except gates, adds walls and mountain colliders, and reports the map
 * initialised once the first building has initialised.
 */
using SimpleJSONExt;
using DorsaLor.Info;
using UnityEngine;

public class BuildingManagerBattleRoyale : BuildingManagerScene
{
	protected override void Start()
	{
		base.Start();
		GameHelper.m_Instance.AddCallbackWhenGameIsReady(PrepareAssets);
	}

	private void PrepareAssets()
	{
		PrefabManager.m_Instance.PreparePlanetAssets(m_MyGameManager);
		GameHelper.m_Instance.AddCallbackWhenGameIsReady(LoadBattleRoyaleMap);
	}

	private void LoadBattleRoyaleMap()
	{
		PreparePlanetFromJson(SceneLoader.GetPlanetArenaScene(SceneLoader.m_LoadingLevelName));
	}

	protected override void MeshWasGenerated()
	{
		base.MeshWasGenerated();
		PreConstructMinesAndBuildings();
	}

	public override void PrepareSceneInfo(HexGridEditable hEdit, JSONClass json)
	{
		hEdit.LoadPlanetJson(json["landscape"].AsArray, this);
	}

	protected override void PrepareHexGrid()
	{
		// The level name is fixed here, and the grid takes its depth from that scene's JSON and a
		// radius of 60. The grid must be a HexGridDelayedLoad and starts initialising before the
		// base step.
		Debug.LogError("PrepareHexGrid");
		SceneLoader.m_LoadingLevelName = "Planet_BattleRoyale";
		JSONClass planetArenaScene = SceneLoader.GetPlanetArenaScene(SceneLoader.m_LoadingLevelName);
		m_HexGrid.m_Depth = planetArenaScene["Depth"].AsInt;
		m_HexGrid.m_PlanetRadius = 60f;
		var hexGridDelayedLoad = (HexGridDelayedLoad)m_HexGrid;
		hexGridDelayedLoad.StartInitialization();
		base.PrepareHexGrid();
	}

	public override bool AttachEnvironmentToParent()
	{
		return true;
	}

	protected override int GetWallsLevel()
	{
		return 6;
	}

	protected override void CreateGate(Vector3 pos, Quaternion rot, int key)
	{
		// Level 6 gates match GetWallsLevel; each is placed under the walls, scaled by
		// GetGatesSize and added for trace.
		BuildingsInfo.BuildingInfoCommon info = BuildingsInfo.GetInfoForLevel(BuildingType.Gates, 6);
		GameObject obj = BuildingsInfo.GetBuildingPrefabFromInfo(info, this);
		var trans = obj.transform;
		trans.parent = m_Walls;
		trans.localPosition = pos;
		trans.localRotation = rot;
		trans.localScale = Vector3.one * GetGatesSize();
		AddAdditionalObjectForTrace(key, obj);
	}

	protected override void PlaceBuildingsFromJson()
	{
		var tBuildings = m_PlanetJson["buildings"].AsObject.GetDictionary();
		// The counter restarts at 0, and each building's instance id is taken from its JSON key.
		m_MyGameManager.SetInstanceCount(0);
		BuildingBase storyObject = null;
		var tGatesType = BuildingType.Gates.ToString();

		foreach (var tBN in tBuildings)
		{
			string tBuildingType = tBN.Value["type"];
			if (string.Equals(tBuildingType, tGatesType))
			{
				// Ворота не используются, обрабатываются самостоятельно на основании CreateWalls
				Debug.LogError("PLEASE REMOVE Gates from JSON");
				continue;
			}

			BuildingBase building = ConstructBuildingFromJson((ushort)int.Parse(tBN.Key), tBN.Value.AsObject);
			var template = building as BuildingHQ;
			template?.PrepareForPlace(true);
			if (storyObject == null && building != null)
			{
				storyObject = building;
			}
		}

		CreateWalls(GetAvailableCells(), true, 0);
		CreateCollidersForMountains(m_PlanetJson["landscape"].AsArray);

		OnPlaceBuildings?.Invoke();
		
		if (storyObject != null)
		{
			StartCoroutine(WaitForAllBuildingsToInit(storyObject));
		}
	}

	/// <summary>
	/// Polls at the shared wait interval until the building is initialised or becomes null, then
	/// reports the map as fully initialised.
	/// </summary>
	System.Collections.IEnumerator WaitForAllBuildingsToInit(BuildingBase building)
	{
		while (building != null && !building.m_Initialized)
		{
			yield return PrefabManager.Coroutine_WaitForSeconds;
		}
		m_MyGameManager.m_ArenaManager.MapWasFullyInitialized();
	}


	/// <summary>
	/// No builder is assigned or freed in this mode.
	/// </summary>
	public override void ApplyBuilderForBuilding(BuildingBase building)
	{
	}

	public override void FreeBuilderFromBuilding(BuildingBase building)
	{
	}
}
