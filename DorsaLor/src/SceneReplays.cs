/*
 * Loads a recorded match from a JSON file and plays it back. Once the game is ready it reads the
 * file and joins the room named by its scene entry. When that scene loads it prepares hero and
 * planet assets, creates a GameRecordPlayer, spawns every recorded player, waits until all their
 * avatars are initialized, and then initializes the recorder. The object survives scene loads so
 * this chain can finish, and OnGUI offers seeking, speed, play, pause, stop and a per-player
 * camera follow once playback exists.
 */
using SimpleJSONExt;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneReplays : MonoBehaviour
{
    GameManager m_GameManager;
    /// <summary>
    /// The file name is resolved relative to Application.dataPath.
    /// </summary>
    public string m_FileName = "Replay_33d41cba-721c-45a4-8247-ffd179501f96";
    JSONClass m_ReplayJson;
    GameRecordPlayer m_Player;

    // Use this for initialization
    void Start()
    {
        // Keeping this object alive across the scene change lets OnGameLevelWasLoaded and the
        // waiting coroutine run in the loaded scene.
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += OnGameLevelWasLoaded;
        BaseNetwork.PrepareNetwork();
        GameHelper.m_Instance.AddCallbackWhenGameIsReady(LoadReplay);
    }

    

    void LoadReplay()
    {
        string path = Application.dataPath + "/" + m_FileName;
        m_ReplayJson = JSONNode.LoadFromFile(path) as JSONClass;
        // The scene name stored in the replay selects the room, and loading that room triggers
        // OnGameLevelWasLoaded.
        BaseNetwork.m_Instance.ConnectToRoom(m_ReplayJson["scene"]);
    }


    /// <summary>
    /// Polls once per frame until every connected player's avatar reports initialized, then hands
    /// the replay JSON to the recorder. m_Player is set only after this, and that is what turns on
    /// the GUI.
    /// </summary>
    IEnumerator WaitForAllCharsToInit()
    {
        while(true)
        {
            bool done = true;
            foreach (var otherPlayer in m_GameManager.m_ArenaManager.m_ConnectedPlayers)
            {
                if (otherPlayer.avatar.m_Initialized == false)
                {
                    done = false;
                    break;
                }
            }
            if (done) break;
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
        m_GameManager.m_GameRecordPlayer.Init(m_ReplayJson);
        m_Player = m_GameManager.m_GameRecordPlayer;
    }
    /// <summary>
    /// Each entry of the teams array is one team, stored as an object keyed by character id; team
    /// index 0 becomes team id 1.
    /// </summary>
    void PrepareAvatars()
    {
        JSONClass friends = new JSONClass();
        JSONArray outerArray = m_ReplayJson["teams"].AsArray;
        for (int i = 0; i < outerArray.Count; i++)
        {
            JSONClass outterObj = outerArray[i] as JSONClass;
            foreach (var entry in outterObj)
            {
                JSONClass playerDict = entry.Value as JSONClass;
                if (playerDict.ContainsKey("public"))
                {
                    friends[entry.Key] = playerDict;
                }
            }
        }
        for (int team = 0; team < outerArray.Count; team++)
        {
            JSONClass outterObj = outerArray[team] as JSONClass;
            ushort teamId = (ushort)(team + 1);
            foreach(var entry in outterObj)
            {
                JSONClass playerDict = entry.Value as JSONClass;
                HeroType hero;
                // The hero type is read from public.herotype when that key is present, and from
                // hero otherwise.
                if (playerDict.ContainsKey("public"))
                {
                    hero = EnumHelper.ParseEnum<HeroType>(playerDict["public"]["herotype"]);
                }
                else
                {

                    hero = EnumHelper.ParseEnum<HeroType>(playerDict["hero"]);
                }
                JSONClass posJSON = playerDict["pos"].AsObject;
                Vector3Short shortStartPos = new Vector3Short(posJSON["x"].AsInt, posJSON["y"].AsInt, posJSON["z"].AsInt);
                ushort instanceId = (ushort)playerDict["instanceid"].AsInt;
                string skin = playerDict["skin"];
                // The player record is registered with no avatar; SInstPlayer spawns the avatar,
                // and WaitForAllCharsToInit waits for it.
                var player = new PlayersInfo();
                player.avatar = null;
                player.m_CharId = entry.Key;
                m_GameManager.m_ArenaManager.AddPlayer(player);
                // Registers the recorded instance id with the record player before the avatar is
                // spawned.
                m_GameManager.m_GameRecordPlayer.AddMob(instanceId);
                m_GameManager.m_NetworkInstantiate.SInstPlayer(
                    shortStartPos,
                    0,
                    entry.Key,
                    instanceId,
                    teamId,
                    (ushort)hero,
                    skin,
                    new Vector3Short(),
                    null
                );
            }
        }

        StartCoroutine(WaitForAllCharsToInit());
    }

    /// <summary>
    /// Requests hero assets for every recorded player, and planet assets as well when the replay
    /// contains a planet entry.
    /// </summary>
    void PrepareAssets()
    {
        JSONArray outerArray = m_ReplayJson["teams"].AsArray;
        for (int team = 0; team < outerArray.Count; team++)
        {
            var dict = outerArray[team].AsObject.GetDictionary();
            foreach (var entry in dict)
            {
                HeroType hero;
                JSONClass playerDict = entry.Value.AsObject;
                if (playerDict.ContainsKey("public"))
                {
                    hero = EnumHelper.ParseEnum<HeroType>(playerDict["public"]["herotype"]);
                }
                else
                {

                    hero = EnumHelper.ParseEnum<HeroType>(playerDict["hero"]);
                }
                PrefabManager.m_Instance.PrepareHeroAssets(hero, null);
            }
        }
        if (IsPLanetAttack())
        {
            PrefabManager.m_Instance.PreparePlanetAssets(m_GameManager);
        }
    }

    bool IsPLanetAttack()
    {
        return m_ReplayJson.ContainsKey("planet");
    }

    /// <summary>
    /// Runs only once, because the handler unsubscribes itself on the first scene that loads.
    /// </summary>
    void OnGameLevelWasLoaded(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= OnGameLevelWasLoaded;
        m_GameManager = GameManager.GetGameManager();
        m_GameManager.m_GameType = GameManager.GameType.Replay;
        PrepareAssets();

        Debug.LogError("OnLevelWasLoaded");
        m_GameManager.m_GameRecordPlayer = new GameRecordPlayer();
        // For a planet attack, avatars are spawned only after the building manager reports the
        // planet ready; otherwise they are spawned as soon as the game is ready.
        if (IsPLanetAttack())
        {
            m_GameManager.m_BuildingManager.m_PlanetReadyCallback += PrepareAvatars;
            m_GameManager.m_BuildingManager.m_PlanetJson = m_ReplayJson["planet"].AsObject;
            GameHelper.m_Instance.AddCallbackWhenGameIsReady(m_GameManager.PreparePlanetWhenPrefabsAreReady);

        }
        else
        {
            GameHelper.m_Instance.AddCallbackWhenGameIsReady(PrepareAvatars);
        }
    }

    /// <summary>
    /// GUI state; hSliderValue holds the playback position as a percentage.
    /// </summary>
    bool guiActive = true;
    float hSliderValue;
    void OnGUI()
    {
        if (m_Player != null && guiActive)
        {
            // While playback runs, the slider follows progress, and any move of more than 0.01
            // away from that value counts as a user seek.
            if(m_Player.IsPlaying())
            {
                hSliderValue = m_Player.GetProgress() * 100f;
            }
            float newValue = GUI.HorizontalSlider(new Rect(200, 75, 200, 50), hSliderValue, 0.0f, 100.0f);
            if(Mathf.Abs(newValue - hSliderValue) > 0.01f)
            {
                hSliderValue = newValue;
                // The percentage is mapped to a frame and truncated; for example, 50 percent of
                // 2000 frames seeks to frame 1000.
                m_Player.ChangeTime((ushort)(hSliderValue / 100f * m_Player.GetTotalFrames()));
            }
            GUI.Label(new Rect(200, 100, 200, 50), m_Player.GetCurrentFrame() + " / " + m_Player.GetTotalFrames());
            if (GUI.Button(new Rect(0, 50, 50, 50), "1X"))
            {
                m_GameManager.m_GameRecordPlayer.m_Speed = 1;
            }
            if (GUI.Button(new Rect(50, 50, 50, 50), "2X"))
            {
                m_GameManager.m_GameRecordPlayer.m_Speed = 2;
            }
            if (GUI.Button(new Rect(100, 50, 50, 50), "4X"))
            {
                m_GameManager.m_GameRecordPlayer.m_Speed = 4;
            }

            int i = 0;
            foreach (var otherPlayer in m_GameManager.m_ArenaManager.m_ConnectedPlayers)
            {
                // One button per connected player, each 100 pixels wide in a row. Clicking a
                // button moves the camera follower to that player's avatar, destroying the
                // previous follower first.
                if(GUI.Button(new Rect(i * 100f, 0, 100f, 50), otherPlayer.avatar.GetPlayerInfo().m_PlayerName))
                {
                    if(ReplayFollower.m_Instance != null)
                    {
                        Destroy(ReplayFollower.m_Instance);
                    }
                    otherPlayer.avatar.gameObject.AddComponent<ReplayFollower>();
                }
                i += 1;
            }

            // Only one of Play or Pause is shown at a time, depending on whether playback is
            // running.
            if(m_Player.IsPlaying())
            {
                if (GUI.Button(new Rect(50, 150, 40, 40), "Pause"))
                {
                    m_Player.Pause();
                }
            }
            else
            {
                if (GUI.Button(new Rect(0, 150, 40, 40), "Play"))
                {
                    m_Player.Play();
                }
            }

            if (GUI.Button(new Rect(0, 200, 40, 40), "Stop"))
            {
                m_Player.Stop();
            }
        }
    }
}
