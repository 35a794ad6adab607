/*
 * Builds a dungeon scene from two text resources: the landscape file supplies hex cells for the
 * grid and for mountain colliders, and the data file supplies an optional landing point and a list
 * of spawners. The parsed data is kept in m_DataJson, and its "spawner" array stays index-aligned
 * with m_AllSpawners. Every spawner method therefore finds a spawner's JSON entry by the spawner's
 * position in the list. Adding and deleting spawners change both collections together to keep that
 * alignment. Gates are made inert through the base-class hook, and walls are placed as scaled
 * prefabs between wall endpoints.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSONExt;
using RenleRa;

public class BuildingManagerDungeon : BuildingManagerScene
{
	/// <summary>
	/// Resource name of the landscape JSON; its "Cells" array is read both when preparing the scene
	/// and when building mountain colliders.
	/// </summary>
	public string m_LandscapeFile = "DungeonTest";
	/// <summary>
	/// Resource name of the dungeon data JSON, which may hold "land" and "spawner" entries.
	/// </summary>
	public string m_DataFile = "DungeonData";

	//spawner map
	private JSONClass m_DataJson;
	/// <summary>
	/// Kept in the same order as m_DataJson["spawner"], so a list index equals the JSON array
	/// index.
	/// </summary>
	private List<Spawner> m_AllSpawners;

	public override void PrepareSceneInfo(HexGridEditable hEdit, JSONClass json)
	{
		TextAsset txt = Resources.Load<TextAsset>(m_LandscapeFile);

		json = (JSONNode.Parse(txt.text) as JSONClass);

		hEdit.LoadPlanetJson(json["Cells"].AsArray, this);
	}

	protected override void ApplyAnythingToGates(BuildingGate gate)
	{
		// Dungeon gates belong to no team, cannot fire and use the normal layer.
		gate.mobTag = BaseObject.MobTag.None;
		gate.m_WeaponsEnabled = false;
		gate.ApplyNormalLayer();
	}

	protected override void HexWasGeneratedLoadPlanet(JSONClass json, DorsaLor.Info.PlayerInfo info)
	{
	}

	#region MESH_GENERATION
	protected override void MeshWasGenerated()
	{
		PreConstructMinesAndBuildings();
	}

	protected override void CreateWallsObjects()
	{
		int index = 0;
		foreach (KeyValuePair<int, WallInfo> kvp in m_WallsFromPoint)
		{
			WallInfo info = kvp.Value;

			int wallLevel = GetWallsLevel();
			Vector3 localPos = info.m_CenterPoint;
			GameObject wallObject = PrefabManager.GetBuildingPrefab(BuildingType.Wall, wallLevel, GetSkin(SkinType.Buildings));
			Transform wallTransform = wallObject.transform;
			wallTransform.SetParent(m_Walls);
			wallTransform.localPosition = localPos;
			// Depth is the segment length plus a 0.012 margin, scaled by planet radius; e.g.
			// length 0.1 with radius 100 gives (0.1 + 0.012) * 100 = 11.2.
			wallTransform.localScale = new Vector3(5f, 5f, ((info.m_ToPoint - info.m_FromPoint).magnitude + 0.012f) * m_HexGrid.m_PlanetRadius);
			// The wall faces along its segment, using the grid's local up at its position as the
			// up vector.
			wallTransform.rotation = Quaternion.LookRotation(info.m_ToPoint - info.m_FromPoint, m_HexGrid.GetVectorUp(wallTransform.localPosition));

			info.m_Wall = wallObject;

			// Team tags start at 1, so the tag minus one indexes m_WallsByTeams.
			m_WallsByTeams[(int)GetTagByPosition(localPos) - 1].Add(wallObject);
			index++;
		}
	}
	#endregion

	protected override void PlaceBuildingsFromJson()
	{
		// Walls over all available cells are created before the data file is read.
		CreateWalls(GetAvailableCells(), true);
		TextAsset txt = Resources.Load<TextAsset>(m_DataFile);
		if (txt == null)
		{
			Debug.LogError("No Data file found for Dungeon");
			// An empty object lets the rest of the method run with no landing point and no
			// spawners.
			m_DataJson = new JSONClass();
		}
		else
		{
			m_DataJson = JSONClass.Parse(txt.text) as JSONClass;
			Debug.LogError("text = " + txt.text);
			Debug.LogError("m_DataJson = " + m_DataJson.ToString());
		}

		//landingpoint for dungeon
		if (m_DataJson.ContainsKey("land"))
		{
			PlaceLandingPoint(m_DataJson["land"].AsInt);
		}


		//spawner map
		m_AllSpawners = new List<Spawner>();
		if (m_DataJson.ContainsKey("spawner"))
		{
			JSONArray arr = m_DataJson["spawner"].AsArray;
			for (int i = 0; i < arr.Count; i++)
			{
				JSONClass json = arr[i].AsObject;
				// CreateSpawner builds a subtype only for Mob; for other types it returns null and
				// a plain Spawner is used instead.
				SpawnerType type = EnumHelper.ParseEnum<SpawnerType>(json["type"]);
				Spawner sp = CreateSpawner(type, json, null);
				if (sp == null)
				{
					sp = new Spawner();
				}
				// "x" is the cell key the spawner is initialised on.
				sp.Init(this, json["x"].AsInt, type);
				sp.SpawnObject(json);

				m_AllSpawners.Add(sp);
			}
		}
		else
		{
			// Ensures a spawner array exists so later index-based reads and writes have a target.
			m_DataJson["spawner"] = new JSONArray();
		}
		//spawner map

		TextAsset landscapeTxt = Resources.Load<TextAsset>(m_LandscapeFile);
		JSONClass landscapeJson = JSONNode.Parse(landscapeTxt.text) as JSONClass;
		// The landscape file is parsed again here to build colliders for its mountain cells.
		CreateCollidersForMountains(landscapeJson["Cells"].AsArray);
	}

	public void UpdateSpawner(Spawner sp, int index = -1)
	{
		if(index < 0)
		{
			// A negative index means the position is looked up in the list, which matches the JSON
			// array order.
			index = m_AllSpawners.IndexOf(sp);
		}

		sp.SaveToJson(m_DataJson["spawner"][index].AsObject);
	}

	public void SaveAllSpawners()
	{
		JSONNode json = m_DataJson["spawner"];
		for (int i = 0; i < m_AllSpawners.Count; i++)
		{
			// Each spawner writes into the JSON entry at its own list index.
			m_AllSpawners[i].SaveToJson(json[i]);
		}
	}

	public void DeleteSpawner(Spawner sp)
	{
		int index = m_AllSpawners.IndexOf(sp);
		// Removing at the same index from both keeps later spawners aligned with their entries.
		m_AllSpawners.RemoveAt(index);
		m_DataJson["spawner"].Remove(index);
	}

	public JSONNode GetSpawnerJson(Spawner sp)
	{
		int index = m_AllSpawners.IndexOf(sp);
		return m_DataJson["spawner"][index];
	}

	public void SpawnObject(Spawner sp)
	{
		// An object is spawned at most once per spawner; a second request only logs an error.
		if (!sp.IsObjectSpawned())
		{
			sp.SpawnObject(GetSpawnerJson(sp));
		}
		else
		{
			Debug.LogError("Object was already Spawned " + sp);
		}
	}

	#region SPAWNERS

	private Spawner CreateSpawner(SpawnerType type, JSONClass data, Spawner defaultValue)
	{
		switch(type)
		{
			case SpawnerType.Mob:
				SpawnerMob mob = new SpawnerMob();
				if(data != null)
				{
					// Mob type and level come from the nested "mob" object; with null data the mob
					// keeps its default fields.
					JSONNode json = data["mob"];
					mob.m_MobType = EnumHelper.ParseEnum<MobType>(json["type"]);
					mob.m_Level = json["l"].AsInt;
				}
				return mob;
		}
		return defaultValue;
	}

	private void AddSpawner(int key)
	{
		Spawner sp = new Spawner();
		sp.Init(this, key, SpawnerType.None);
		// The new entry is written at index Count, the position the spawner takes once it is added
		// on the next line.
		sp.SaveToJson(m_DataJson["spawner"][m_AllSpawners.Count].AsObject);
		m_AllSpawners.Add(sp);
	}


	#endregion
}
