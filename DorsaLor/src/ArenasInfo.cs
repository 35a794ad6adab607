using System.Collections.Generic;
using SimpleJSONExt;

/// <summary>
/// The arenas from the Arenas list (GameHelper, ListType.Arenas): an object of arena name to the
/// arena's parameters. Besides the keys the scenes read ("l" the arena portal level it needs,
/// "levelrequired", "teamMembers", "arena_mode", …) it reads "hex" (the level is a hex grid file,
/// loaded into the hexes scene), "tut" (the scene has a tutorial) and "queue" (the expected wait in
/// the queue, in seconds). Its "scenes" entry is no arena: an object of level name to the version
/// ("v") and loading type ("type", a GameHelper.SceneLoadingType) of the level's description.
/// </summary>
public static class ArenasInfo
{
	public const string c_RandomArena = "RandomArena";

	public class ArenaInfo
	{
		public string m_Name;
		public bool m_IsRealArena;				//RandomArena stands for any arena
		public int m_RequiredBuildingLevel;		//arena portal level

		public ArenaInfo(string name, JSONNode json)
		{
			m_Name = name;
			m_IsRealArena = !name.Contains(c_RandomArena);
			m_RequiredBuildingLevel = json["l"].AsInt;
		}
	}

	static JSONClass m_AllArenas = new JSONClass();
	static List<ArenaInfo> m_ArenaList = new List<ArenaInfo>();

	/// <summary>
	/// Where GameHelper downloads the arenas' scenes from: the assets server's Scenes folder.
	/// </summary>
	public static string m_ScenesPath
	{
		get { return CommonParameters.GetAssetsPath() + "Scenes/"; }
	}

	/// <summary>
	/// The list keeps the data's order, sorted by the portal level each arena needs.
	/// </summary>
	public static void PrepareArenas(JSONClass json)
	{
		m_AllArenas = json != null ? json : new JSONClass();
		if (m_AllArenas.ContainsKey("scenes"))
			UpdateScenes(m_AllArenas.Remove("scenes").AsObject);
		m_ArenaList = new List<ArenaInfo>();
		foreach (KeyValuePair<string, JSONNode> arena in m_AllArenas)
			m_ArenaList.Add(new ArenaInfo(arena.Key, arena.Value));

		for (int i = 1; i < m_ArenaList.Count; i++)
		{
			ArenaInfo info = m_ArenaList[i];
			int j = i - 1;
			while (j >= 0 && m_ArenaList[j].m_RequiredBuildingLevel > info.m_RequiredBuildingLevel)
			{
				m_ArenaList[j + 1] = m_ArenaList[j];
				j--;
			}
			m_ArenaList[j + 1] = info;
		}
	}

	/// <summary>
	/// GameHelper downloads each level description whose version is not the one it stored last.
	/// </summary>
	static void UpdateScenes(JSONClass scenes)
	{
		foreach (KeyValuePair<string, JSONNode> scene in scenes)
		{
			int version = scene.Value["v"].AsInt;
			if (UnityEngine.PlayerPrefs.GetInt("Scene_" + scene.Key) != version)
				GameHelper.m_Instance.UpdateScene(scene.Key, version, EnumHelper.ParseEnum<GameHelper.SceneLoadingType>(scene.Value["type"]));
		}
	}

	public static JSONClass GetAllArenas()
	{
		return m_AllArenas;
	}

	public static List<ArenaInfo> GetArenaList()
	{
		return m_ArenaList;
	}

	/// <summary>
	/// An unknown name gives an empty object, so the callers' reads give their defaults.
	/// </summary>
	public static JSONNode GetArenaInfo(string arenaName)
	{
		if (arenaName != null && m_AllArenas.ContainsKey(arenaName))
			return m_AllArenas[arenaName];
		return new JSONClass();
	}

	public static ArenaInfo GetInfo(string arenaName)
	{
		for (int i = 0; i < m_ArenaList.Count; i++)
		{
			if (m_ArenaList[i].m_Name == arenaName)
				return m_ArenaList[i];
		}
		return null;
	}

	/// <summary>
	/// The first arena the player can select, or the first arena when none can be.
	/// </summary>
	public static ArenaInfo GetDefaultInfo()
	{
		for (int i = 0; i < m_ArenaList.Count; i++)
		{
			if (CanSelectArena(m_ArenaList[i]))
				return m_ArenaList[i];
		}
		return m_ArenaList.Count > 0 ? m_ArenaList[0] : new ArenaInfo(c_RandomArena, new JSONClass());
	}

	/// <summary>
	/// An arena can be selected once the player's arena portal has reached its level.
	/// </summary>
	public static bool CanSelectArena(ArenaInfo info)
	{
		if (info == null)
			return false;
		return GetArenaPortalLevel() >= info.m_RequiredBuildingLevel;
	}

	public static bool CanSelectArena(string arenaName)
	{
		return CanSelectArena(GetInfo(arenaName));
	}

	static int GetArenaPortalLevel()
	{
		GameManager gm = FENNOVO.GUIManager.m_MyGameManager;
		if (gm == null || gm.m_BuildingManager == null || gm.m_BuildingManager.m_ArenaPortal == null)
			return 0;
		return gm.m_BuildingManager.m_ArenaPortal.GetWorkingLevel();
	}

	public static bool IsHexBasedScene(string sceneName)
	{
		return GetArenaInfo(sceneName)["hex"].AsBool;
	}

	public static bool IsThereATutorialOnScene(string sceneName)
	{
		return GetArenaInfo(sceneName)[JSONConstants.Tutorial].AsBool;
	}

	public static int GetQueueWaitTime(string sceneName)
	{
		return GetArenaInfo(sceneName)["queue"].AsInt;
	}

	public static int GetRandomArenaQueueWaitTime()
	{
		return GetQueueWaitTime(c_RandomArena);
	}
}
