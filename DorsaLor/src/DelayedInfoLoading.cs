/*
 * Chains server requests that fill the caller's player JSON and then hand it to the GameManager
 * before firing the caller's callback. LoadInfoForPlanet loads the own planet, then statistics,
 * then full info on the player's own characters in batches of five. LoadInfoForArena loads
 * statistics (skipped for spectators) and then enemy public info in batches of ten.
 * LoadInfoForPlanetAttack loads the target planet, then statistics, then each enemy with its own
 * request. m_LocalCallback picks the step that follows statistics, and m_LoadingCharsCount counts
 * replies still pending so the apply step runs once. Starting a second load on the same instance
 * overwrites the fields the first one still uses.
 */
using UnityEngine.Events;
using UnityEngine;
using SimpleJSONExt;
using DorsaLor.Network.Request.Base;
using System.Collections.Generic;
using DorsaLor.Info;
using FENNOVO;

public class DelayedInfoLoading {

    /// <summary>
    /// Final callback, fired by an apply step after the JSON has been handed to the manager.
    /// </summary>
    private UnityAction m_Callback;
    private GameManager m_Manager;
    /// <summary>
    /// The caller's own JSON object, changed in place: planet, statistics and characters keys are
    /// written into it.
    /// </summary>
    private JSONClass m_AllJson;
    /// <summary>
    /// Step to run after statistics load; set by each entry point to continue its own chain.
    /// </summary>
    private UnityAction m_LocalCallback;

    /// <summary>
    /// Replies still pending from the batch requests; each reply decrements it, success or not, and
    /// the apply step runs at zero.
    /// </summary>
    private int m_LoadingCharsCount;
    private const int MaxFullCharsPerRequest = 5;

    /// <summary>
    /// On success stores statistics and continues with m_LocalCallback. On failure it shows a
    /// critical dialog and the chain stops, so m_Callback never fires.
    /// </summary>
    private void StatisticsWereLoaded(BaseRequest request) {
        if (request.m_Status == RequestStatus.Success) {
            m_AllJson["statistics"] = request.m_Responce["statistics"];
            if (m_LocalCallback != null) {
                m_LocalCallback();
            }
        }
        else {
            GUIManager.m_Instance.OpenCritical("Error","Couldn't load Statistics info : " + request.m_Responce.ToString(),"Ok",null,true);
        }
    }

    /// <summary>
    /// Builds the player from the assembled JSON, makes it the landlord and initialises its guild.
    /// It then copies the planet JSON into the building manager and only then fires the final
    /// callback.
    /// </summary>
    private void ApplyPlanetInfo() {
        var player = m_Manager.UpdatePlayerInfo(m_AllJson);
        m_Manager.m_LandLord = player;
        player.TryToInitGuild();
        m_Manager.m_BuildingManager.m_PlanetJson = player.PlanetInfo.GetJson();
        if (m_Callback != null) {
            m_Callback();
        }
    }

    private void CharacterForPlanetWereLoaded(BaseRequest request) {
        // Decremented before the status check so a failed reply still counts as finished and
        // cannot hold the chain open.
        m_LoadingCharsCount--;
        if (request.m_Status == RequestStatus.Success) {
            var json = request.m_Responce["character"].AsObject;
            m_AllJson["characters"].Add(json);
        }
        else {
            GUIManager.m_Instance.OpenCritical("Error", "Couldn't load Statistics info : " + request.m_Responce.ToString(), "Ok", null, true);
        }
        if (m_LoadingCharsCount == 0) {
            ApplyPlanetInfo();
        }
    }

    /// <summary>
    /// Batch reply: appends each returned character under characters, so their order follows the
    /// order in which batches arrive.
    /// </summary>
    private void CharactersForPlanetWereLoaded(BaseRequest request) {
        m_LoadingCharsCount--;
        if (request.m_Status == RequestStatus.Success) {
            var jsonArray = request.m_Responce["characters"].AsArray;
            for (int i = 0; i < jsonArray.Count; i++) {
                m_AllJson["characters"].Add(jsonArray[i]);
            }
        }
        else {
            GUIManager.m_Instance.OpenCritical("Error", "Couldn't load Statistics info : " + request.m_Responce.ToString(), "Ok", null, true);
        }
        if (m_LoadingCharsCount == 0) {
            ApplyPlanetInfo();
        }
    }

    /// <summary>
    /// Replaces the summary character list with full info. It collects every id, removes the
    /// summary key and requests ids in slices. Example: 12 ids give two full batches (offsets 0 and
    /// 5, count 5) plus a remainder batch at offset 10 with count 2, so three replies are awaited.
    /// </summary>
    private void LoadMyCharactersInfoForPlanet() {
        var allCharsInfo = m_AllJson["characters"].AsArray;
        m_AllJson.Remove("characters");
        var allCharIds = new JSONArray();
        for (int i = 0; i < allCharsInfo.Count; i++) {
            allCharIds.Add(allCharsInfo[i]["id"]);
        }
        var fullCharsCount = allCharIds.Count / MaxFullCharsPerRequest;
        m_LoadingCharsCount = fullCharsCount;
        for (int i = 0; i < fullCharsCount; i++) {
            m_Manager.m_RequestManager.GetSceneInfo(GetSceneInfoRequest.RequestType.MyCharactersFullInfo,
                CharactersForPlanetWereLoaded, allCharIds,i * MaxFullCharsPerRequest, MaxFullCharsPerRequest);
        }
        var remainedCharsCount = allCharIds.Count%MaxFullCharsPerRequest;
        if (remainedCharsCount != 0) {
            m_LoadingCharsCount++;
            m_Manager.m_RequestManager.GetSceneInfo(GetSceneInfoRequest.RequestType.MyCharactersFullInfo,
                CharactersForPlanetWereLoaded, allCharIds,fullCharsCount* MaxFullCharsPerRequest, remainedCharsCount);
        }
        // With no ids no request is sent, so no reply would ever call the apply step; the empty
        // array is restored and the step runs here.
        if (m_LoadingCharsCount == 0) {
            m_AllJson["characters"] = new JSONArray();
            ApplyPlanetInfo();
        }
    }

    /// <summary>
    /// Stores the planet and moves on to statistics; StatisticsWereLoaded then continues with
    /// LoadMyCharactersInfoForPlanet.
    /// </summary>
    private void PlanetInfoWasLoaded(BaseRequest request) {
        if (request.m_Status == RequestStatus.Success) {
            m_AllJson["planet"] = request.m_Responce["planet"];
            m_Manager.m_RequestManager.GetSceneInfo(GetSceneInfoRequest.RequestType.MyStatistics, StatisticsWereLoaded, (string)null);
        }
        else {
            GUIManager.m_Instance.OpenCritical("Error", "Couldn't load Planet info : " + request.m_Responce.ToString(), "Ok", null, true);
        }
    }

    public void LoadInfoForPlanet(GameManager manager, JSONClass allMyInfo, UnityAction callback) {
        m_AllJson = allMyInfo;
        m_Callback = callback;
        m_Manager = manager;
        m_LocalCallback = LoadMyCharactersInfoForPlanet;
        m_Manager.m_RequestManager.GetSceneInfo(GetSceneInfoRequest.RequestType.MyPlanet, PlanetInfoWasLoaded, (string)null);
    }

    /// <summary>
    /// Only the presence of the key matters; its value is never read.
    /// </summary>
    public static bool IsSpectator(JSONClass json) {
        return json.ContainsKey("spectator");
    }

    /// <summary>
    /// Passes the enemy map to PrepareAllCharInfo before building the player. Unlike the planet
    /// path, it leaves the building manager untouched.
    /// </summary>
    private void ApplyArenaInfo() {
        m_Manager.PrepareAllCharInfo(m_PlayersJson);
        var player = m_Manager.UpdatePlayerInfo(m_AllJson);
        m_Manager.m_LandLord = player;
        player.TryToInitGuild();
        if (m_Callback != null) {
            m_Callback();
        }
    }

    private void CharacterForArenaWereLoaded(BaseRequest request) {
        m_LoadingCharsCount--;
        if (request.m_Status == RequestStatus.Success) {
            // Stores the reply under the id that was sent in the request, not an id taken from the
            // reply.
            m_PlayersJson[(string)request.m_Request["character"]] = request.m_Responce["character"];
        }
        else {
            GUIManager.m_Instance.OpenCritical("Error", "Couldn't load Statistics info : " + request.m_Responce.ToString(), "Ok", null, true);
        }
        if (m_LoadingCharsCount == 0) {
            ApplyArenaInfo();
        }
    }

    private void CharactersForArenaWereLoaded(BaseRequest request) {
        m_LoadingCharsCount--;
        if (request.m_Status == RequestStatus.Success) {
            // Pairs ids and replies by index, so it relies on the response listing characters in
            // the same order as the request.
            var ids = request.m_Request["characters"].AsArray;
            var jsonArray = request.m_Responce["characters"].AsArray;
            for (int i = 0; i < ids.Count; i++) {
                m_PlayersJson[(string)ids[i]] = jsonArray[i];
            }
        }
        else {
            GUIManager.m_Instance.OpenCritical("Error", "Couldn't load Statistics info : " + request.m_Responce.ToString(), "Ok", null, true);
        }
        if (m_LoadingCharsCount == 0) {
            ApplyArenaInfo();
        }
    }


    /// <summary>
    /// Requests enemy public info in slices of MaxCharsPerRequest. Example: 23 ids give two full
    /// slices (offsets 0 and 10) and a third slice of 3 at offset 20.
    /// </summary>
    private void LoadEnemiesInfo() {
        m_PlayersJson = new JSONClass();
        var fullCharsCount = m_PlayersArray.Count / MaxCharsPerRequest;
        m_LoadingCharsCount = fullCharsCount;
        for (int i = 0; i < fullCharsCount; i++) {
            m_Manager.m_RequestManager.GetSceneInfo(GetSceneInfoRequest.RequestType.CharactersPublicInfoArena, CharactersForArenaWereLoaded, m_PlayersArray,
                i * MaxCharsPerRequest, MaxCharsPerRequest);
        }
        var remainedCharsCount = m_PlayersArray.Count % MaxCharsPerRequest;
        if (remainedCharsCount != 0) {
            m_LoadingCharsCount++;
            m_Manager.m_RequestManager.GetSceneInfo(GetSceneInfoRequest.RequestType.CharactersPublicInfoArena, CharactersForArenaWereLoaded, m_PlayersArray,
                fullCharsCount * MaxCharsPerRequest, remainedCharsCount);
        }
    }

    private const int MaxCharsPerRequest = 10;
    /// <summary>
    /// Map from character id to that character's public info, filled by the arena and planet-attack
    /// callbacks.
    /// </summary>
    private JSONClass m_PlayersJson;

    /// <summary>
    /// Ids of the other players, given by the caller and sliced into requests.
    /// </summary>
    private JSONArray m_PlayersArray;

    public void LoadInfoForArena(GameManager manager, JSONClass allMyInfo, JSONArray allPlayersInfo, UnityAction callback) {
        m_AllJson = allMyInfo;
        m_Callback = callback;
        m_Manager = manager;
        m_PlayersArray = allPlayersInfo;
        // Spectators skip the statistics request and go straight to loading enemies.
        if (IsSpectator(m_AllJson)) {
            LoadEnemiesInfo();
        }
        else {
            m_LocalCallback = LoadEnemiesInfo;
            m_Manager.m_RequestManager.GetSceneInfo(GetSceneInfoRequest.RequestType.MyStatistics, StatisticsWereLoaded, (string)null);
        }
    }


    private void ApplyPlanetAttackInfo() {
        m_Manager.PrepareAllCharInfo(m_PlayersJson);
        var player = m_Manager.UpdatePlayerInfo(m_AllJson);
        var buildingManager = m_Manager.m_BuildingManager;
        // Rating deltas are computed from the player's world rating taken from the freshly built
        // player.
        buildingManager.m_AttackInfo.CalculateDeltaRatings(new Rating(player.GetWorldRating()));
        // target_guild is optional; when it is absent m_Guild keeps whatever value it already had.
        if (m_AllJson.ContainsKey("target_guild")) {
            buildingManager.m_AttackInfo.m_Guild = m_AllJson["target_guild"] as JSONClass;
        }

        // Switches to attack mode before assigning the planet JSON and landlord, then fires the
        // final callback.
        m_Manager.SwitchToPlanetAttack();
        buildingManager.m_PlanetJson = player.PlanetInfo.GetJson();
        m_Manager.m_LandLord = player;
        if (m_Callback != null) {
            m_Callback();
        }

    }

    private void CharacterForPlanetAttackWereLoaded(BaseRequest request) {
        m_LoadingCharsCount--;
        if (request.m_Status == RequestStatus.Success) {
            m_PlayersJson[(string)request.m_Request["character"]] = request.m_Responce["character"];
        }
        else {
            GUIManager.m_Instance.OpenCritical("Error", "Couldn't load Statistics info : " + request.m_Responce.ToString(), "Ok", null, true);
        }
        if (m_LoadingCharsCount == 0) {
            ApplyPlanetAttackInfo();
        }
    }

    /// <summary>
    /// Sends one request per enemy id, so the counter starts at the number of ids.
    /// </summary>
    private void LoadCharsInfoPlanetAttack() {
        m_PlayersJson = new JSONClass();
        m_LoadingCharsCount = m_PlayersArray.Count;
        // With no enemies no reply will arrive, so the apply step runs at once; the loop below
        // then sends nothing.
        if (m_LoadingCharsCount == 0) {
            ApplyPlanetAttackInfo();
        }
        for (int i = 0; i < m_PlayersArray.Count; i++) {
            m_Manager.m_RequestManager.GetSceneInfo(GetSceneInfoRequest.RequestType.CharacterPublicInfoPlanetAttack, CharacterForPlanetAttackWereLoaded, (string)m_PlayersArray[i]);
        }
    }

    private void PlanetAttackInfoWasLoaded(BaseRequest request) {
        if (request.m_Status == RequestStatus.Success) {
            // The target planet is stored under the same planet key that the own-planet path uses.
            m_AllJson["planet"] = request.m_Responce["planet"];
            m_Manager.m_RequestManager.GetSceneInfo(GetSceneInfoRequest.RequestType.MyStatistics, StatisticsWereLoaded, (string)null);
        }
        else {
            GUIManager.m_Instance.OpenCritical("Error", "Couldn't load Planet info : " + request.m_Responce.ToString(), "Ok", null, true);
        }
    }

    /// <summary>
    /// Order: target planet, then statistics, then each enemy, then ApplyPlanetAttackInfo and the
    /// callback.
    /// </summary>
    public void LoadInfoForPlanetAttack(GameManager manager, JSONClass allMyInfo, JSONArray allPlayersInfo, UnityAction callback) {
        m_AllJson = allMyInfo;
        m_Callback = callback;
        m_Manager = manager;
        m_PlayersArray = allPlayersInfo;
        m_LocalCallback = LoadCharsInfoPlanetAttack;
        m_Manager.m_RequestManager.GetSceneInfo(GetSceneInfoRequest.RequestType.PlanetForAttack, PlanetAttackInfoWasLoaded, (string)null);
    }
}
