/*
 * Downloads, caches and applies the game's JSON data lists, scene files and asset bundles, and
 * tracks outstanding work with a reason-tagged reference count that drives loading progress and a
 * one-shot game-ready callback. Start fetches the versions list. ListWasLoaded for Versions
 * compares it with the saved copy, may move every host path to the pre-release set or ask for an
 * app update, and queues each list, which LoadListFromInternet then downloads or reads from disk
 * one at a time. Scenes and bundles use their own FIFO queues, each serving its head and starting
 * the next when it finishes. Queued jobs increment the count and decrement it when done; reaching
 * zero saves the versions file and fires the ready callbacks.
 */
using AssetBundles;
using FENNOVO;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using SimpleJSONExt;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using DorsaLor.Network;
using DorsaLor.Network.API;
using Request = DorsaLor.Network.Utils.Request;
using DorsaLor.Scripts;

/// <summary>
/// Single instance published through m_Instance in Awake; most methods start coroutines, so they
/// need this component alive and enabled.
/// </summary>
public class GameHelper : MonoBehaviour
{
	//These constants are actual only for release, but not for pre-release
	static private string DOMEN             = "https://release-admin.example/public/upload/";
	/// <summary>
	/// These path parts and the suffix are static and mutable: SwitchToPreRelease replaces them,
	/// and LISTS_SUFFIX also changes the names of the cached list files, so release and pre-release
	/// caches use different file names.
	/// </summary>
	static private string DICTIONARY_PATH   = "dictionary/release/";
	static private string LOCAL_PATH        = "locals/release/";
	static private string LISTS_SUFFIX      = "_release";

	/// <summary>
	/// The prefixes are computed once from the fields above; any change to DOMEN or a path part
	/// must recompute them, as the Domen setter and SwitchToPreRelease do.
	/// </summary>
	static private string DICTIONARY_PREFIX = DOMEN + DICTIONARY_PATH;
	static private string LOCAL_PREFIX      = DOMEN + LOCAL_PATH;

	/// <summary>
	/// The release admin host the lists come from; setting it recomputes the prefixes.
	/// </summary>
	public static string Domen
	{
		get { return DOMEN; }
		set
		{
			DOMEN = value;
			// Only the host changes here; the path parts and LISTS_SUFFIX keep their current
			// values.
			DICTIONARY_PREFIX = DOMEN + DICTIONARY_PATH;
			LOCAL_PREFIX = DOMEN + LOCAL_PATH;
		}
	}

	public static GameHelper m_Instance = null;

	/// <summary>
	/// Indexed by ListType ordinal. A null slot means that list is not in memory yet, which the
	/// drain loop in LoadListFromInternet uses to decide whether to download it.
	/// </summary>
	public static JSONClass[] m_AllJsons;

	/// <summary>
	/// Pre-release domen. Switching is done automatically by the game.
	/// </summary>
	const string PRE_RELEASE_DOMEN = "https://pre-release-admin.example/public/upload/";

	/// <summary>
	/// Pre-release dictionary path. Switching is done automatically by the game.
	/// </summary>
	const string PRE_RELEASE_DICTIONARY_PATH = "dictionary/pre_release/";

	/// <summary>
	/// Pre-release local path. Switching is done automatically by the game.
	/// </summary>
	const string PRE_RELEASE_LOCAL_PATH = "locals/pre_release/";

	/// <summary>
	/// Pre-release suffix. Switching is done automatically by the game.
	/// </summary>
	const string PRE_RELEASE_LISTS_SUFFIX = "_pre_release";

	/// <summary>
	/// Marker which get true if spelling to the pre-release is done on the game related.
	/// </summary>
	[NonSerialized] public bool m_SwitchedToPrerelease = false;

	/// <summary>
	/// Ordinals index m_AllJsons, m_DownloadURLs and m_FileNames. Order matters: loops in
	/// ListWasLoaded treat every value below Versions as a data list with Local as the last of
	/// them, and AssetsVersions sits after Count, so those loops never reach it.
	/// </summary>
	public enum ListType
	{
		AdminParam = 0,
		Spell,
		Talent,
		Building,
		Building2,
		NPC,
		Item,
		Quest,
		Shop,
		Arenas,
		Achivements,
		DailyBonus,
		Local,
		Versions,
		Count,
		AssetsVersions
	}

	public delegate void EventCallBackHandler(AssetBundle bundle);
	public delegate void EventLinkCallBackHandler(string name, AssetBundle bundle, bool incLinksCount);

	/// <summary>
	/// Both arrays are indexed by ListType ordinal and end at Versions; Count and AssetsVersions
	/// have no entry. Local's entry is a prefix that callers complete with the language code.
	/// </summary>
	public readonly string[] m_DownloadURLs = new string[]
	{
		"adminparams/adminparams",
		"spells/spells",
		"talents/talents",
		"buildings/buildings",
		"buildings/buildings2",
		"npcs/npcs",
		"items/items",
		"quests/quests",
		"shops/shops",
		"arenas/arenas",
		"achievements/achievements",
		"dailybonus/dailybonus"
		,"Localization_"
		,"main/versions.json"
	};

	public readonly string[] m_FileNames = new string[]
	{
		"AdminParamsList",
		"SpellsList",
		"TalentsList",
		"BuildingsList",
		"Buildings2List",
		"NPCList",
		"ItemsList",
		"QuestsList",
		"ShopsList",
		"ArenasList",
		"AchList",
		"DailyBonusList",
		"Localization_",
		"VersionsList"
	};

	static private string GetAssetBundlePath ()
	{
		return CommonParameters.GetAssetsPath () + Utility.GetPlatformNameForAssets ();
	}

	public static string m_sAssetbundleBaseURL
	{
		get
		{ 
			return GetAssetBundlePath () + "/"; 
		}
	}

	private string m_Localization = "EN";
	/// <summary>
	/// Example: Spell in release gives SpellsList_release; Local callers append the language code
	/// after the suffix.
	/// </summary>
	private string GetFilePath(int number)
	{
		return m_FileNames [number] + LISTS_SUFFIX;
	}

	/// <summary>
	/// Name-keyed bundle cache filled by BundleWasLoaded, which can also store null for a failed
	/// items/ bundle, so a present key does not guarantee a usable bundle.
	/// </summary>
	private ConcurrentDictionary<string, AssetBundle> m_LoadedBundles = new ConcurrentDictionary<string, AssetBundle>();

	public bool IsBundleLoaded(string name)
	{
		return m_LoadedBundles.ContainsKey(name);
	}

	public AssetBundle GetAssetBundle(string name)
	{
		if (m_LoadedBundles.ContainsKey(name))
			return m_LoadedBundles[name];

		return null;
	}

	public void RemoveBundle(string name)
	{
		// Keys are stored without the quality string, so it is stripped before lookup.
		// Unload(false) releases the bundle but leaves assets already loaded from it alive.
		name = name.Replace(PrefabManager.GetQualityString(), string.Empty);
		Debug.Log("Trying to remove Bundle " + name);

		if (m_LoadedBundles.ContainsKey(name))
		{
			m_LoadedBundles[name].Unload(false);
			m_LoadedBundles.Remove(name);
			Debug.LogWarning("--> Removed");
		}
	}

    /// <summary>
    /// FIFO of bundle requests. The head is the one in flight and stays queued until
    /// BundleWasLoaded removes it, so a failed head holds back the rest until its retry succeeds.
    /// </summary>
    private ConcurrentList<LoadBundleRequest> m_LoadingBundleQueue = new ConcurrentList<LoadBundleRequest>();
    
	/// <summary>
	/// List types waiting their turn, each already counted by AddListTypeToLoad;
	/// LoadListFromInternet drains it in order.
	/// </summary>
	private List<ListType> m_LoadingQueue = new List<ListType>();

	/// <summary>
	/// Reads a cached list from the persistent path. Returns null when the file is missing, which
	/// callers treat as a need to download.
	/// </summary>
	private SimpleJSONExt.JSONClass LoadList(string fileName)
	{
		string filePath = PrefabManager.GetPathForFile(fileName);
		
		if (File.Exists(filePath))
		{
			SimpleJSONExt.JSONClass listJson = new SimpleJSONExt.JSONClass();
			listJson = SimpleJSONExt.JSONNode.LoadFromFile(filePath) as SimpleJSONExt.JSONClass;
			return listJson;
		}
		else
		{
			Debug.Log ("No file found " + fileName);
			return null;
		}
	}

	/// <summary>
	/// Every type except Versions needs m_AllJsons[Versions] present, because its version number is
	/// read from there. Example: Spell at version 7 gives DICTIONARY_PREFIX +
	/// spells/spells_v7.json; Local for EN at version 3 gives LOCAL_PREFIX +
	/// Localization_EN_v3.json.
	/// </summary>
	private string GetDownloadURL(ListType jsonType)
	{
		string url = string.Empty;

		switch (jsonType)
		{
			case ListType.Local:
				url = LOCAL_PREFIX + m_DownloadURLs[(int)jsonType] + m_Localization + "_v" + (string)m_AllJsons[(int)ListType.Versions][jsonType.ToString()][m_Localization] + ".json";
				break;
			case ListType.Versions:
				url = DICTIONARY_PREFIX + m_DownloadURLs[(int)jsonType];
				break;
			default:
				url = DICTIONARY_PREFIX + m_DownloadURLs[(int)jsonType] + "_v" + (string)m_AllJsons[(int)ListType.Versions][jsonType.ToString()]["version"] + ".json";
				break;
		}

		return url;
	}

	/// <summary>
	/// Downloads one list, applies it, saves it, then works through m_LoadingQueue, so lists are
	/// fetched strictly one after another. On success it releases the reference held for jsonType.
	/// On failure that reference stays, and an error dialog whose retry calls ReloadList keeps the
	/// game from reporting ready until the list arrives.
	/// </summary>
	private IEnumerator LoadListFromInternet(ListType jsonType)
	{
		Request req;

		if (jsonType == ListType.Local)
		{
			// A fresh Guid in the query makes each request URL distinct.
			req = new Request(GetDownloadURL(jsonType) + "?" + Guid.NewGuid());
		}
		else if (jsonType == ListType.AssetsVersions)
		{
			// AssetsVersions comes from the asset-bundle host, not from the list prefixes.
			req = new Request(CommonParameters.GetAssetsPath() + Utility.GetPlatformNameForAssets() + "/version.json?" + Guid.NewGuid());
		}
		else
		{
			req = new Request(GetDownloadURL(jsonType) + "?" + Guid.NewGuid());
		}
		
		yield return req.SendAndWait(15.0f);

		string path = null;

		if (req.IsOk)
		{
			m_AllJsons[(int)jsonType] = new JSONClass();
            JSONNode n = null;
            
			if (jsonType == ListType.AssetsVersions)
			{
                // AssetsVersions is parsed with the same flag that LoadSceneFromInternet passes
                // for CompressedJson.
                n = req.Data.AsJson(true);
			}
			else
			{
				n = req.Data.AsJson();
			}

			if (n != null)
            {
                m_AllJsons[(int)jsonType] = n as JSONClass;
                
                // Applied before the queue is drained, because for Versions this call is what
                // fills m_LoadingQueue.
                ListWasLoaded(jsonType);

                if (jsonType == ListType.Local)
				{
					// Local is cached per language, e.g. Localization__release followed by EN.
					// Versions is written only when loading finishes, and AssetsVersions is not
					// cached here.
					path = PrefabManager.GetPathForFile(GetFilePath((int)jsonType) + m_Localization);
					yield return StartCoroutine(WriteToFileAssync(m_AllJsons[(int)jsonType], path));
				}
				else if (jsonType != ListType.Versions && jsonType != ListType.AssetsVersions)
				{
					path = PrefabManager.GetPathForFile(GetFilePath((int)jsonType));
					yield return StartCoroutine(WriteToFileAssync(m_AllJsons[(int)jsonType], path));
				}

				// Lists already read from disk are applied and released at once. The first one
				// still null is downloaded by a new run of this coroutine, which continues the
				// drain when it succeeds; the break leaves the rest queued for it.
				while (m_LoadingQueue.Count != 0)
				{
					ListType versionListener = m_LoadingQueue[0];
					m_LoadingQueue.RemoveAt(0);
					
					if (m_AllJsons[(int)versionListener] != null)
					{
						ListWasLoaded(versionListener);
						DecReferencesCount(versionListener.ToString());
					}
					else
					{
						StartCoroutine(LoadListFromInternet(versionListener));
						break;
					}
				}
				
				// If this brings the count to zero, every queued list has already been applied.
				DecReferencesCount(jsonType.ToString());
			}
			else
			{
                // Only the last failed type is remembered, and ReloadList restarts that one.
                m_ListToReload = jsonType;
				
                GUIManager.m_Instance.ShowConnectionErrorMessage(ReloadList, "List:" + jsonType, "decompression error");
				Debug.Log("I'm out. " + jsonType + " > result is empty, for " + req.Url);
			}
		}
		else
		{
            m_ListToReload = jsonType;
            GUIManager.m_Instance.ShowConnectionErrorMessage(ReloadList, "List:" + jsonType, req.Error);
			Debug.Log("I'm out. " + jsonType + " > " + req.Error + ", response code: " + req.ResponseCode + " for " + req.Url);
		}
		
		req.Dispose();
	}

	private ListType m_ListToReload;

	private void ReloadList()
	{
		Debug.Log("Reloading list " + m_ListToReload);
        StartCoroutine(LoadListFromInternet(m_ListToReload));
	}

	/// <summary>
	/// Points every list URL and cached file name at the pre-release set and moves the API client
	/// there too. m_SwitchedToPrerelease then makes the Versions handler ignore the saved versions
	/// file and skip the build-version check.
	/// </summary>
	private void SwitchToPreRelease ()
	{
		APIClient.SwitchToPreRelease ();
		m_SwitchedToPrerelease = true;

		// The language is read again, so a change made since Awake is picked up.
		m_Localization = PlayerPrefsHelper.GetLanguageShort();
		
		DOMEN = PRE_RELEASE_DOMEN;
		DICTIONARY_PATH = PRE_RELEASE_DICTIONARY_PATH;
		LOCAL_PATH = PRE_RELEASE_LOCAL_PATH;
		DICTIONARY_PREFIX = DOMEN + DICTIONARY_PATH;
		LOCAL_PREFIX = DOMEN + LOCAL_PATH;
		LISTS_SUFFIX = PRE_RELEASE_LISTS_SUFFIX;

		Debug.LogError ("go pre-release");
	}
	
	/// <summary>
	/// Hands a freshly set m_AllJsons entry to the system that parses it. Each case reads the slot
	/// for its own type, so that slot must be filled before the call.
	/// </summary>
	private void ListWasLoaded(ListType type)
	{
		switch (type) 
		{
			case ListType.Talent:        TalentsManager.PrepareTalents(m_AllJsons[(int)type]);
				break;
			case ListType.Spell:         SpellManager.PrepareSpells(m_AllJsons[(int)type]);
				break;
			case ListType.Building:      BuildingsInfo.PrepareBuildings(m_AllJsons[(int)type]);
				break;
			case ListType.Building2:		BuildingsInfo.PrepareBuildingsPerLevel(m_AllJsons[(int)type]);
				break;
			case ListType.Arenas:        ArenasInfo.PrepareArenas(m_AllJsons[(int)type]);
				break;
			case ListType.Achivements:   AchievementManager.PrepareAchievements(m_AllJsons[(int)type]);
				break;
			case ListType.DailyBonus:    DailyBonus.InitDailyBonus(m_AllJsons[(int)type]);
				break;
			case ListType.AssetsVersions:CommonParameters.PrepareAssetsVersion(m_AllJsons[(int)type]);
				break;
			case ListType.Local:         LocalizationManager.PrepareLocalization(m_AllJsons[(int)type]);
				break;
			case ListType.NPC:           MobManager.PrepareMobs(m_AllJsons[(int)type]);
				break;
			case ListType.Item:          ItemNewManager.PrepareItems(m_AllJsons[(int)type]);
				break;
			case ListType.Shop:          ShopParameters.InitShop(m_AllJsons[(int)type]);
				break;
			case ListType.AdminParam:    CommonParameters.PrepareParameters(m_AllJsons[(int)type]);
				break;
			case ListType.Quest:		 QuestsManager.PrepareQuests(m_AllJsons[(int)type]);
				break;
			case ListType.Versions:
				// After a switch to pre-release the saved versions file is ignored, so that case
				// always takes the full-download path below.
				JSONClass localVersions = !m_SwitchedToPrerelease ? LoadList (GetFilePath ((int)ListType.Versions)) : null;
				// Falls back to the saved copy only when no server copy is present. After the
				// pre-release switch localVersions is null, so nothing changes here.
				if (m_AllJsons [(int)type] == null || m_SwitchedToPrerelease)
				{
					if (localVersions != null)
					{
						m_AllJsons [(int)type] = localVersions;
					}
				}

				// Drops every list below Versions, Local included, so each is reloaded or re-read
				// against this versions list.
				for (int i = 0; i < (int)type; i++) 
				{
					m_AllJsons[i] = null;
				}

				JSONClass general = m_AllJsons[(int)type]["general"].AsObject;
				
				if (general.ContainsKey("Error"))
				{
					string error = general["Error"];
					if (!string.IsNullOrEmpty(error))
					{
						// The retry reference keeps the count above zero while the warning is
						// open. RetryToDownloadVersions takes the Versions reference before
						// releasing it.
						IncReferencesCount("retry");
						GUIManager.m_Instance.ShowWinStarter("Warning", error, "Retry", RetryToDownloadVersions);
						return;
					}
				}

				if (!m_SwitchedToPrerelease)
				{
					// The server's build version for this platform; a missing entry skips the
					// check.
					string actualVersion = general[Utility.GetPlatformNameForAssets()];

					if (actualVersion != null && !string.Equals(actualVersion, CurrentBundleVersion.version))
					{
						// Dot-separated parts are compared as integers from the left. compareVal
						// is -1 when the server build is newer and 1 when the installed one is.
						// Example: server 1.4.0 against installed 1.3.9 gives -1 at the second
						// part.
						string [] server = actualVersion.Split ('.');
						string [] opened = CurrentBundleVersion.version.Split ('.');
						int compareVal = 0;
					
						for (int i = 0; i < server.Length && i < opened.Length; i++) 
						{
							int serverNumber = int.Parse (server[i]);
							int openedNumber = int.Parse (opened[i]);

							if (serverNumber == openedNumber) 
							{
								continue;  
							}

							compareVal = serverNumber > openedNumber ? -1 : 1;
							break;
						}

						if (compareVal == 0)
						{
							// When all common parts are equal, the longer string is treated as
							// newer; e.g. server 1.2.1 against installed 1.2 gives -1. The strings
							// already differ, so a 0 result cannot reach the branch below.
							compareVal = actualVersion.Length > CurrentBundleVersion.version.Length ? -1 : 1;
						}

						// The installed build is ahead of the release servers: switch to
						// pre-release and queue Versions again. Clearing the slot makes the drain
						// loop download Versions from the new host instead of re-applying this
						// copy.
						if (compareVal > 0)
						{
							SwitchToPreRelease ();
							AddListTypeToLoad(ListType.Versions);
							m_AllJsons[(int)type] = null;
						}
						else
						{
							// This reference keeps the count above zero while the update window is
							// open, which holds back the ready callbacks.
							Debug.LogError ("===>>> go update");
							GUIManager.m_Instance.ShowWinStarter ("Congratulations", "New version of DorsaLor is now available!", "Update", GoToMarket, false);
							IncReferencesCount("UPDATE_REQUIRED");
						}
						return;
					}
				}

				// No saved versions, on a first run or after the pre-release switch, so every list
				// up to Local is queued for download.
				if (localVersions == null)
				{
                    //Send version loads only first game load!
                    AnalyticsEvents.SendCustomEvent("FirstDownloadStarted");
                    m_FirstTimeDownload = true;

                    for (int i = 0; i < (int)ListType.Versions; i++)
					{
						AddListTypeToLoad((ListType)i);
					}
				}
				else
				{
					// Covers the data lists only and stops before Local, which is versioned per
					// language below. A list whose version matches is read from disk but still
					// queued, so the drain loop applies it without downloading, or downloads it if
					// the file was missing.
					for (int i = 0; i < (int) ListType.Versions-1; i++) 
					{
                        if (localVersions[((ListType)i).ToString()]["version"].AsInt != m_AllJsons[(int)type][((ListType)i).ToString()]["version"].AsInt)
						{
							AddListTypeToLoad((ListType)i);
						}
						else
						{
							m_AllJsons[i] = LoadList(GetFilePath(i));
							AddListTypeToLoad((ListType)i);
						}
					}

					int j = (int)ListType.Local;
					string jsonLocal = ((ListType)j).ToString();
					if (localVersions[jsonLocal][m_Localization].AsInt != m_AllJsons[(int)type][jsonLocal][m_Localization].AsInt)
					{
						AddListTypeToLoad((ListType)j);
					}
					else
					{
						m_AllJsons[j] = LoadList(GetFilePath(j) + m_Localization);
						if (m_AllJsons[j] == null)
						{
							AddListTypeToLoad((ListType)j);
						}
						else if (!m_CheckingUpdates)
						{
							ListWasLoaded((ListType)j);
						}
					}

                    //saving server data for trigger files version purposes
                    int localizationVersion = m_AllJsons[(int)type][jsonLocal][m_Localization].AsInt;
                    // Example: saved {EN:3, DE:5}, server {EN:4, DE:6}, language EN. The entry
                    // becomes {EN:4, DE:5}, so the versions file written at the end marks only the
                    // fetched language as current.
                    m_AllJsons[(int)type][jsonLocal] = localVersions[jsonLocal];
                    m_AllJsons[(int)type][jsonLocal][m_Localization].AsInt = localizationVersion;
				}
				break;
		}
	}

	/// <summary>
	/// Loads the statistic.
	/// </summary>
	/// <param name="url">URL.</param>
	/// <param name="callBack">Call back.</param>
	public void LoadStatistic(string url, UnityAction<JSONNode> callBack)
	{
		StartCoroutine(LoadStatisticFromInternet(url, callBack));
	}

    /// <summary>
    /// Passes the callback the parsed body, or null on failure or after the 5-second timeout.
    /// Unlike the list loads, it takes no reference and shows no error.
    /// </summary>
    IEnumerator LoadStatisticFromInternet(string url, UnityAction<JSONNode> callBack)
	{
		Request req = new Request(url);
		yield return req.SendAndWait(5.0f);

		if (req.IsOk) 
		{
			callBack(req.Data.AsJson());
		}
		else
		{
			callBack(null);
		}
	}

	private struct LoadingScene
	{
		public int m_Version;
		public string m_Name;
		public SceneLoadingType m_Type;
	}

	/// <summary>
	/// Json and CompressedJson scenes are parsed and handed to SceneLoader; Binary scenes are only
	/// saved to disk.
	/// </summary>
	public enum SceneLoadingType
	{
		Json,
		CompressedJson,
		Binary
	}

	/// <summary>
	/// FIFO of scene downloads. The head is in flight and is removed only after it succeeds.
	/// </summary>
	private List<LoadingScene> m_LoadingSceneQueue = new List<LoadingScene>(); 

	/// <summary>
	/// Downloads the queue head, records its version in PlayerPrefs under Scene_ plus the name,
	/// caches it on disk and starts the next entry. The arguments must match
	/// m_LoadingSceneQueue[0], because success removes index 0.
	/// </summary>
	private IEnumerator LoadSceneFromInternet(string sceneName, int version, SceneLoadingType type)
	{
		Request req;

		if (type == SceneLoadingType.Json || type == SceneLoadingType.CompressedJson)
		{
			req = new Request(ArenasInfo.m_ScenesPath + sceneName + "_v" + version + ".json?" + Guid.NewGuid());
		}
		else
		{
			// The version is inserted before the extension, e.g. level.bytes at version -4 becomes
			// level_v4.bytes. The name needs a dot, because LastIndexOf returns -1 otherwise and
			// Substring then throws.
			int dotPrefix = sceneName.LastIndexOf ('.');
			string newName = ArenasInfo.m_ScenesPath + sceneName.Substring (0, dotPrefix) + "_v" + Math.Abs (version) + sceneName.Substring (dotPrefix) + "?" + Guid.NewGuid ();
			req = new Request (newName);
		}

		yield return req.SendAndWait(30.0f);
		if (req.IsOk)
		{
			if (type == SceneLoadingType.Binary)
			{
				// The raw version, sign included, is what gets stored.
				PlayerPrefs.SetInt("Scene_" + sceneName, version);
				string file = PrefabManager.GetPathForFile("Scene_" + sceneName);
				yield return StartCoroutine(WriteToFileAssync(req.Data.AsBytes(), file));
			}
			else
			{
				JSONClass json = req.Data.AsJson(type == SceneLoadingType.CompressedJson).AsObject;
				SceneLoader.AddScene(sceneName, json);
				PlayerPrefs.SetInt("Scene_" + sceneName, version);
				string file = PrefabManager.GetPathForFile("Scene_" + sceneName);
				yield return StartCoroutine(WriteToFileAssync(json, file));
			}
			
			m_LoadingSceneQueue.RemoveAt(0);

			if (m_LoadingSceneQueue.Count != 0)
			{
				StartCoroutine(LoadSceneFromInternet(m_LoadingSceneQueue[0].m_Name, m_LoadingSceneQueue[0].m_Version, m_LoadingSceneQueue[0].m_Type));
			}
			else
			{
				// PlayerPrefs is flushed once, after the whole queue is done.
				PlayerPrefs.Save();
			}
			
			DecReferencesCount(sceneName);
		}
		else
		{
			Debug.LogError("LoadSceneFromInternet Error : " + req.Error + ", sceneName: " + sceneName);
			// The entry stays at the head and keeps its reference; RetryToLoadScenes restarts it.
			GUIManager.m_Instance.ShowConnectionErrorMessage(RetryToLoadScenes, "Scene:" + sceneName, req.Error);
		}
		req.Dispose();
	}

	private void RetryToLoadScenes()
	{
		if (m_LoadingSceneQueue.Count > 0)
		{
			StartCoroutine(LoadSceneFromInternet(m_LoadingSceneQueue[0].m_Name, m_LoadingSceneQueue[0].m_Version, m_LoadingSceneQueue[0].m_Type));
		}
	}

	/// <summary>
	/// Takes one reference per scene and starts a download only when the queue was empty; otherwise
	/// the running chain reaches this entry.
	/// </summary>
	public void UpdateScene(string sceneName, int version, SceneLoadingType type)
	{
		IncReferencesCount(sceneName);
		LoadingScene load;
		load.m_Name = sceneName;
		load.m_Version = version;
		load.m_Type = type;
		m_LoadingSceneQueue.Add(load);
		
		if (m_LoadingSceneQueue.Count == 1)
		{
			StartCoroutine(LoadSceneFromInternet(sceneName, version, type));
		}
	}

	/// <summary>
	/// Only counts and enqueues. The downloads start from the drain loop in LoadListFromInternet
	/// after a successful list download.
	/// </summary>
	public void AddListTypeToLoad(ListType type)
	{
		IncReferencesCount(type.ToString());
		m_LoadingQueue.Add(type);
	}
	
	/// <summary>
	/// Prefers the bundle shipped in StreamingAssets when its recorded version is at least the
	/// wanted one, raising version and taking the CRC from that record; otherwise it builds the
	/// remote URL. Example: name ui wanted at version 5 with a local entry at 6 loads locally as
	/// version 6; with a local entry at 4 it gives the base URL + ui_v5 + the quality string.
	/// </summary>
	static private string GetAssetBundleFullPath(string name, ref int version, out uint crc, out bool local)
	{
		if (CommonParameters.m_Instance.m_LocalAssetsVersion != null)
		{
			string str = name + PrefabManager.GetQualityString();
			if (CommonParameters.m_Instance.m_LocalAssetsVersion.ContainsKey(str))
			{

				int localVersion = CommonParameters.m_Instance.m_LocalAssetsVersion[str]["v"].AsInt;

				if (localVersion >= version)
				{
                    string localPath = GetAssetBundleLocalPath(name);
					local = true;
                    version = localVersion;
					crc = (uint)CommonParameters.m_Instance.m_LocalAssetsVersion[str]["crc"].AsLong;
					return localPath;
				}
			}
		}
			
		local = false;
		crc = CommonParameters.GetAssetCRC(name);
		return m_sAssetbundleBaseURL + name + "_v" + version + PrefabManager.GetQualityString();
	}

    /// <summary>
    /// Both branches return the same path.
    /// </summary>
    static private string GetLocalStreamingAssetsPath()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return Application.streamingAssetsPath + "/";
        }

        return Application.streamingAssetsPath + "/";
    }

    static private string GetAssetBundleLocalPath(string name)
    {
        return GetLocalStreamingAssetsPath() + name + PrefabManager.GetQualityString();
    }
	
	/// <summary>
	/// Retries every second until the file is written. Only IOException is retried; any other
	/// exception ends the coroutine.
	/// </summary>
	public IEnumerator WriteToFileAssync(byte[] data, string file)
    {
        while (true)
        {
            try
            {
                FileStream f = new FileStream(file, FileMode.Create);

                BinaryWriter sw = new BinaryWriter(f);

                sw.Write(data);

                sw.Close();
                f.Close();
                break;
            }
            catch (IOException e)
            {
                Debug.LogError(e.StackTrace);
            }

            yield return new WaitForSeconds(1);
        }
	}

    public IEnumerator WriteToFileAssync(JSONNode node, string file)
    {
        while (true)
        {
            try
            {
                node.SaveToFile(file);
                break;
            }
            catch (IOException e)
            {
                Debug.LogError(e.StackTrace);
            }

            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Synchronous counterpart used when loading finishes. Thread.Sleep blocks the calling thread
    /// for 500 ms between attempts.
    /// </summary>
    private void WriteToFile(SimpleJSONExt.JSONNode node, string file)
    {
        while (true)
        {
            try
            {
                node.SaveToFile(file);
                break;
            }
            catch (IOException e)
            {
                Debug.LogError(e.StackTrace);
            }

            Thread.Sleep(500);
        }
    }
    
	/// <summary>
	/// Cached bundles are delivered synchronously and take no reference; all others go through the
	/// request queue.
	/// </summary>
	public void LoadBundle(string name, EventCallBackHandler callback, bool preload, PrefabManager.PrefabsSkin skin = null, bool incLinksCount = true)
    {
        if (m_LoadedBundles.ContainsKey(name))
		{
			if (skin != null)
			{
				skin.m_Bundle = m_LoadedBundles[name];
			}
			
			if (callback != null)
			{
				callback(m_LoadedBundles[name]);
			}
		}
		else
		{
			AddLoadAssetRequest(new LoadBundleRequest(name, callback, preload, skin, incLinksCount));
		}
	}

    /// <summary>
    /// Link callback for every request: caches the bundle, releases the request's reference and
    /// advances the queue. It runs before the caller's callback in
    /// LoadBundleRequest.BundleWasLoaded.
    /// </summary>
    private void BundleWasLoaded(string name, AssetBundle bundle, bool incLinksCount)
    {            
        m_LoadedBundles.Add(name, bundle);
        
        if (incLinksCount)
        {
			DecReferencesCount(name);
        }

        LoadNextBundle();
    }

    /// <summary>
    /// removeFirst drops the finished head. AddLoadAssetRequest passes false because the head is
    /// the request it has just added.
    /// </summary>
    private void LoadNextBundle(bool removeFirst = true)
    {
        if (m_LoadingBundleQueue.Count == 0)
            return;

        if (removeFirst)
        {
            m_LoadingBundleQueue.RemoveAt(0);
            if (m_LoadingBundleQueue.Count == 0)
                return;
        }

        LoadBundleRequest req = m_LoadingBundleQueue[0];

        // A later request for a name that is already cached is served without loading, and the
        // chain continues recursively.
        if (m_LoadedBundles.ContainsKey(req.m_Name))
        {
            req.BundleWasLoaded(m_LoadedBundles[req.m_Name]);

            if (req.m_IncLinksCount)
            {
                DecReferencesCount(req.m_Name);
            }

            LoadNextBundle();
        }
        else
        {
            req.StartRequest(this, BundleWasLoaded);
        }
    }

	/// <summary>
	/// One queued bundle load. StartRequest sets m_LinkCallback, which routes completion through
	/// GameHelper.BundleWasLoaded before the caller's callback runs.
	/// </summary>
	public class LoadBundleRequest
	{
		public string m_Name;
		private EventCallBackHandler m_Callback;
		protected EventLinkCallBackHandler m_LinkCallback;
		public bool m_Preload;
		public bool m_IncLinksCount;
		public PrefabManager.PrefabsSkin m_Skin;
	    private int m_RetryAttempts;
        
		public string gg;
        public LoadBundleRequest(string name, EventCallBackHandler callback, bool preload, PrefabManager.PrefabsSkin skin, bool incLinksCount = true)
		{
                gg = System.Guid.NewGuid().ToString();
			m_Name = name;
			m_Callback = callback;
			m_Preload = preload;
			m_IncLinksCount = incLinksCount;
			m_Skin = skin;
		}

		public virtual void StartRequest(GameHelper helper, GameHelper.EventLinkCallBackHandler linkCallback)
		{
			m_LinkCallback = linkCallback;
			helper.CallCoroutine(this);
		}
        
		public void BundleWasLoaded(AssetBundle bundle)
		{
			if (m_LinkCallback != null)
			{
				m_LinkCallback(m_Name, bundle, m_IncLinksCount);
			}

			if (m_Callback != null)
			{
				m_Callback(bundle);
			}
		}

	    /// <summary>
	    /// Allows one silent retry per request; after that, callers show an error dialog.
	    /// </summary>
	    public bool TryToRetry()
	    {
	        if (m_RetryAttempts == 0)
            {
                m_RetryAttempts++;
	            RetryRequest();
	            return true;
	        }

	        return false;
	    }

	    public virtual void RetryRequest()
	    {
            GameHelper.m_Instance.CallCoroutine(this);
	    }
	}

	/// <summary>
	/// Public so LoadBundleRequest can start the coroutine on this MonoBehaviour.
	/// </summary>
	public void CallCoroutine(LoadBundleRequest request)
	{
		StartCoroutine(LoadBundleCoroutine(request));
	}

	private IEnumerator LoadBundleCoroutine(LoadBundleRequest request)
	{
		
		var name = request.m_Name;
		var skin = request.m_Skin;
		// Completion goes through the request, so caching and queue progress happen with it.
		EventCallBackHandler callback = request.BundleWasLoaded;
		
		// version is passed by ref and may be raised to the local copy's version.
		int version = CommonParameters.GetAssetVersion(name);
		uint crc;
		bool local;
        string url = GetAssetBundleFullPath(name, ref version, out crc, out local);
		
		if (local)
		{
			Debug.Log("Load local asset " + url);
			AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(url);
			while (!bundleLoadRequest.isDone)
			{
				if (m_EventProgress != null)
				{
					// Progress gives partial credit for the current load. Example: 4 references
					// left of 8, with progress 0.5, gives 100 − 100 × 3.5 / 8 = 56.
					int percent = (int)(100.0f - 100.0f * ((float)m_LoadingReferences - bundleLoadRequest.progress) / progressRefCount);
					m_EventProgress(percent);
				}
				
				yield return PrefabManager.Coroutine_WaitForEndOfFrame;
			}
			
			var bundle = bundleLoadRequest.assetBundle;
			
			if (bundle == null)
			{
				Debug.LogError("Bundle Error: " + name);

                // The request stays at the queue head and keeps its reference until a retry
                // succeeds.
                if (!request.TryToRetry())
                {
                    GUIManager.m_Instance.ShowConnectionErrorMessage(request.RetryRequest, "Bundle: " + name, "Bundle Error");
                }

                yield break;
			}

			if (skin != null)
			{
				skin.m_Bundle = bundle;
				
				if (request.m_Preload)
				{
					GameObject[] objs = skin.m_Bundle.LoadAllAssets<GameObject>();
					
					foreach (var obj in objs)
					{
						skin.m_Prefabs.Add(obj.name, obj);
						PrefabsBuffer.PreloadPrefab(skin.m_GroupName, obj.name, skin.m_Skin);
					}
				}
			}
			
			if (callback != null)
			{
				callback(bundle);
			}
			
			yield break;
		}
		
		var req = Request.GetAssetBundle(url, (uint)version, crc);
		req.Send();
		
		while (!req.IsDone)
		{
			if (m_EventProgress != null)
			{
				int percent = (int)(100.0f - 100.0f * ((float)m_LoadingReferences - req.Progress) / progressRefCount);
				m_EventProgress(percent);
			}
			
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		
		// items/ bundles are optional: a failure reports null, which still passes through
		// BundleWasLoaded, so null is cached, the reference is released and the queue moves on.
		// Other names wait on the retry dialog while the queue stays stalled.
		if (!req.IsOk || req.Data.AsAssetBundle() == null)
		{
			Debug.LogError("Bundle Error " + req.Error + " name = " + name);
			if (name.Contains("items/"))
			{
				if (skin != null)
				{
					skin.m_Bundle = null;
				}
				
				if (callback != null)
				{
					callback(null);
				}
			}
			else
			{
			    GUIManager.m_Instance.ShowConnectionErrorMessage(request.RetryRequest, "Bundle:" + name, req.Error);
			}
		}
		else
		{
			if (skin != null)
			{
				skin.m_Bundle = req.Data.AsAssetBundle();
				
				if (request.m_Preload)
				{
					GameObject[] objs = skin.m_Bundle.LoadAllAssets<GameObject>();
					
					foreach (var obj in objs)
					{
						skin.m_Prefabs.Add(obj.name, obj);
						PrefabsBuffer.PreloadPrefab(skin.m_GroupName, obj.name, skin.m_Skin);
					}
				}
			}
			
			if (callback != null)
			{
				callback(req.Data.AsAssetBundle());
			}
		}

		req.Dispose();
	}
	
	/// <summary>
	/// The queue is started only when it was empty; otherwise the running chain reaches this
	/// request in LoadNextBundle.
	/// </summary>
	private void AddLoadAssetRequest(LoadBundleRequest request)
    {
		if (request.m_IncLinksCount)
		{
			IncReferencesCount(request.m_Name);
		}

        m_LoadingBundleQueue.Add(request);

        if (m_LoadingBundleQueue.Count == 1)
        {
            LoadNextBundle(false);
        }
	}
	
	private bool m_FirstConnection = true;
	/// <summary>
	/// Switches to the current language: reads its cached localization, or queues a download when
	/// no file exists. While an update check runs, the cached file is not applied here.
	/// </summary>
	public void UpdateLanguage()
	{
		m_Localization = PlayerPrefsHelper.GetLanguageShort();
        int i = (int)ListType.Local;

        m_AllJsons[i] = LoadList(GetFilePath(i) + m_Localization);
        if ((m_AllJsons[i] == null))
        {
            AddListTypeToLoad((ListType)i);
        }
        else if(!m_CheckingUpdates)
	    {
	        ListWasLoaded((ListType)i);
        }
    }
    
	
	/// <summary>
	/// The Init Game reference keeps the count above zero until Start has taken the Versions
	/// reference.
	/// </summary>
	private void Awake()
	{
		m_Localization = PlayerPrefsHelper.GetLanguageShort ();
		IncReferencesCount("Init Game");
		// One slot for each ListType value, Count included.
		m_AllJsons = new JSONClass[(int)ListType.AssetsVersions + 1];
		m_Instance = this;
	}

	private List<string> m_LoadingInfo = new List<string>();

	private int m_LoadingReferences;

    /// <summary>
    /// progressRefCount follows the count on every increment, so progress is measured against the
    /// total as of the last new job. Reasons are kept only as a list of labels, and duplicates are
    /// allowed.
    /// </summary>
    public void IncReferencesCount(string reason)
    {
        m_LoadingReferences += 1;
		m_LoadingInfo.Add(reason);
		progressRefCount = m_LoadingReferences;
	}
	
	public delegate void EventProgress(int progress);
	private event EventProgress m_EventProgress;
	
	public void AddProgressListener(EventProgress ev)
	{
		m_EventProgress += ev;
	}
	
	private int progressRefCount;
    /// <summary>
    /// Remove drops only the first matching label. Example: with progressRefCount 4 and the count
    /// falling to 3, progress is 25%. With no listener, the text message appears unless
    /// progressRefCount is 1.
    /// </summary>
    public void DecReferencesCount(string reason)
    {
        m_LoadingReferences -= 1;
		m_LoadingInfo.Remove(reason);
		
		if (progressRefCount != 0)
		{
			int percent = 100 - (100 * m_LoadingReferences / progressRefCount);

			if (m_EventProgress != null)
			{
				m_EventProgress(percent);
			}
			else if (progressRefCount != 1)
			{
				GUIManager.ShowLoaderMessage("Loading the game: " + percent + "%");
			}
		}

        // During an update check, the Update reference is the last one left once every list is in.
        // AssetsVersions is counted before Update is released, so the count never touches zero in
        // between.
        if (m_CheckingUpdates && m_LoadingReferences == 1)
        {
            m_CheckingUpdates = false;
            IncReferencesCount(ListType.AssetsVersions.ToString());
            StartCoroutine(LoadListFromInternet(ListType.AssetsVersions)); 
            DecReferencesCount("Update");
        }

		// Zero means all tracked work is done. The versions list is saved once per session,
		// listeners are cleared, and the ready event is detached before it is raised, so each
		// handler runs once.
		if (m_LoadingReferences == 0) // Game Started
		{
			if (m_FirstConnection)
			{
				m_FirstConnection = false;
				string path = PrefabManager.GetPathForFile(GetFilePath((int)ListType.Versions));

				WriteToFile(m_AllJsons[(int)ListType.Versions], path);
			}

			if (m_FirstTimeDownload) 
			{
				AnalyticsEvents.SendCustomEvent("FirstDownloadEnded");
				m_FirstTimeDownload = false;
			}

			m_EventProgress = null;

			if (m_GameReadyCallback != null)
			{
				EventGameLoadingComplete callback = m_GameReadyCallback;
				m_GameReadyCallback = null;
				callback();
			}
		}
	}
	
	public delegate void EventGameLoadingComplete();
	private event EventGameLoadingComplete m_GameReadyCallback;
	/// <summary>
	/// Runs the callback at once if nothing is pending; otherwise it runs the next time the count
	/// reaches zero.
	/// </summary>
	public void AddCallbackWhenGameIsReady(EventGameLoadingComplete callback)
	{
		if (IsGameReady())
		{
			callback ();
		}
		else
		{
			m_GameReadyCallback += callback;
		}
	}
	
	public void RemoveCallbackWhenGameIsReady(EventGameLoadingComplete callback)
	{
		if (m_GameReadyCallback != null)
		{
			m_GameReadyCallback -= callback;
		}
	}
	
	public bool IsGameReady()
	{
		return (m_LoadingReferences == 0);
	}

	/// <summary>
	/// Each cached material pulses ±10% around its key colour on a sine of 1.5 rad/s. Resetting the
	/// seed every frame restarts the random sequence, so each material's phase offset follows from
	/// its place in iteration order.
	/// </summary>
	private void UpdateVolumeLightColor()
	{
		SunnyRandom.seed = 666;
		foreach (var color in m_VolumeLightMatDict)
		{
			Color volumeColor = color.Key * (1.0f + 0.1f * Mathf.Sin(Time.realtimeSinceStartup * 1.5f + SunnyRandom.GetRandom(0, 1) * Mathf.PI * 2));
			color.Value.SetColor(PrefabManager.TintColor, volumeColor);
		}
		
		SunnyRandom.seed = 999;
		foreach (var color in m_VolumeLightMatDict2)
		{
			Color volumeColor = color.Key * (1.0f + 0.1f * Mathf.Sin(Time.realtimeSinceStartup * 1.5f + SunnyRandom.GetRandom(0, 1) * Mathf.PI * 2));
			color.Value.SetColor(PrefabManager.TintColor, volumeColor);
		}
	}

	/// <summary>
	/// Opens the store page through Application.OpenURL; GoToRate opens the same page.
	/// </summary>
	public void GoToMarket()
	{
		Application.OpenURL("market://details?id=com.example.dorsalor2");
	}

	public void GoToRate()
	{
		Application.OpenURL("market://details?id=com.example.dorsalor2");
	}

    private Dictionary<Color, Material> m_VolumeLightMatDict = new ConcurrentDictionary<Color, Material>();
    private Dictionary<Color, Material> m_VolumeLightMatDict2 = new ConcurrentDictionary<Color, Material>();
    private Material m_VolumeLightMat;
    private Material m_VolumeLightMat2;

    /// <summary>
    /// Returns one shared material per colour, cloned from the VolumeLightMat resource and tinted.
    /// Update then animates its tint from the key colour.
    /// </summary>
    public Material GetVolumeLightMat(Color color)
	{
        if (m_VolumeLightMat == null)
		{
            m_VolumeLightMat = Resources.Load("Materials/VolumeLightMat") as Material;
		}

		if (m_VolumeLightMatDict.ContainsKey(color))
		{
			return m_VolumeLightMatDict[color];
		}
        
        Material newMat = new Material(m_VolumeLightMat);
		newMat.SetColor (PrefabManager.TintColor, color);
		
		m_VolumeLightMatDict.Add(color, newMat);
		
        return newMat;
	}
	
    /// <summary>
    /// Same as GetVolumeLightMat, but built from VolumeLightMat2 and kept in the second cache.
    /// </summary>
    public Material GetVolumeLightMat2(Color color)
	{
        if (m_VolumeLightMat2 == null)
		{
            m_VolumeLightMat2 = Resources.Load("Materials/VolumeLightMat2") as Material;
		}
        
		if (m_VolumeLightMatDict2.ContainsKey(color))
		{
			return m_VolumeLightMatDict2[color];
		}
		
		Material newMat = new Material(m_VolumeLightMat2);
		newMat.SetColor (PrefabManager.TintColor, color);
		
		m_VolumeLightMatDict2.Add(color, newMat);
		
        return newMat;
	}
	
	private bool m_FirstTimeDownload = false;

	/// <summary>
	/// Takes the Versions reference before releasing retry, so the count cannot reach zero between
	/// them.
	/// </summary>
	private void RetryToDownloadVersions()
	{	
		IncReferencesCount(ListType.Versions.ToString());
		StartCoroutine(LoadListFromInternet(ListType.Versions));
		DecReferencesCount("retry");
	}

	void Update()
	{
		UpdateVolumeLightColor();
	}

	public bool m_CheckingUpdates;

    /// <summary>
    /// The Update reference outlives all list work, and DecReferencesCount uses it to start
    /// AssetsVersions last. While m_CheckingUpdates is set, unchanged Local lists read from disk
    /// are not applied.
    /// </summary>
    public void CheckForUpdates()
    {
        IncReferencesCount("Update");
        m_CheckingUpdates = true;
        IncReferencesCount(ListType.Versions.ToString());

        StartCoroutine(LoadListFromInternet(ListType.Versions));
    }

	/// <summary>
	/// Versions is counted before Init Game is released, so the count never drops to zero before
	/// the first download starts.
	/// </summary>
	void Start()
	{
		gameObject.AddComponent<GUI3DWorld_New>();
		IncReferencesCount (ListType.Versions.ToString());
		StartCoroutine(LoadListFromInternet(ListType.Versions));
		DecReferencesCount("Init Game");
	}
}
