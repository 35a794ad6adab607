/*
 * Battle royale game mode. It swaps in the battle royale building manager and drives a circular
 * plague zone plus a landing manager. When the game becomes ready, it reads the arena's building
 * HP and damage scales, the landing duration and optional music. The plague advances only on the
 * instance that makes decisions, once the arena has started. That instance broadcasts new cells as
 * JSON over RPC, and every receiver applies them in ServerAddNewCells. The landing manager is
 * built from the first DeserializeAdditionalInfo payload and updated from later payloads and from
 * ship messages.
 */
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;
using static UnnyNet;

public class GameManagerBattleRoyale : GameManager {
    private PlagueManager m_PlagueManager;

    private LandingManager m_LandingManager;
    private float m_LandingTime;

    private float m_BuildingHPScale = 1;
    private int m_BuildingDamageScale = 1;

    protected override BuildingManager AddBuildingManager() {
        GameObject buildingsGO = new GameObject("Buildings");
        return buildingsGO.AddComponent<BuildingManagerBattleRoyale>();
    }

    public override float GetBuildingsHPScale() {
        return m_BuildingHPScale;
    }

    public override int GetBuildingsDamageScale() {
        return m_BuildingDamageScale;
    }

    protected override void ApplyCameraCollider() {
        //add colliders if map depth > 2
        if (m_BuildingManager.m_HexGrid.m_Depth > 2) {
            GameObject cameraHolder = CameraTracker.m_CameraTrm.gameObject;
            BoxCollider cameraCollider = cameraHolder.GetComponent<BoxCollider>();
            if (cameraCollider == null) {
                cameraCollider = cameraHolder.AddComponent<BoxCollider>();
                cameraCollider.isTrigger = true;
                cameraCollider.center = new Vector3(0, 10, 50);
                cameraCollider.size = new Vector3(80, 52, 80);
                
                //we need to add rigidbody for OnTriggerEnter process
                Rigidbody rigidBody = cameraHolder.AddComponent<Rigidbody>();
                // Gravity is off so the added body does not pull the camera holder down.
                rigidBody.useGravity = false;
            }
        }
        else {
            base.ApplyCameraCollider();
        }
    }

    protected override void MakePreparationsWhenGameIsReady() {
        base.MakePreparationsWhenGameIsReady();

        m_PlagueManager = new PlagueManagerCircle();
        m_PlagueManager.InitPlagues(this);

        // These values are read here, before DeserializeAdditionalInfo builds the landing manager.
        // Otherwise m_LandingTime is still its default 0.
        JSONClass arenaInfo = ArenasInfo.GetArenaInfo(GetLevelName()).AsObject;

        m_BuildingHPScale = arenaInfo["scale"].AsFloat;
        m_BuildingDamageScale = arenaInfo["power"].AsInt;
        m_LandingTime = arenaInfo["duration"].AsFloat;

        if (arenaInfo.ContainsKey("music")) {
            PrefabManager.GetClientOnlyPrefab(arenaInfo["music"]);
        }
    }

    public override void UpdateGameManager(float deltaTime) {
        base.UpdateGameManager(deltaTime);
        // Only the instance responsible for decisions advances the plague; the others receive
        // cells through ServerAddPlagueCells.
        if (m_ArenaManager.IsArenaStarted() && IsResponsibleForDecisions()) {
            m_PlagueManager.UpdatePlague();
        }

        if (m_LandingManager != null) {
            m_LandingManager.UpdateShips(deltaTime);
        }
    }

    private void SendPlagueJson(List<int> cells, JSONClass json, bool showMsg) {
        // Payload layout: x picks the zone kind, set by the callers (0 for in progress, 1 for
        // infected). s is 1 when receivers should show a message, and c holds the cell indices in
        // order.
        json["s"].AsInt = showMsg ? 1 : 0;
        SimpleJSONExt.JSONArray jsArr = new SimpleJSONExt.JSONArray();
        for (int i = 0; i < cells.Count; ++i) {
            jsArr[i].AsInt = cells[i];
        }

        json["c"] = jsArr;
        SendRPCToAllConnection((int) UnnyMessages.ServerAddPlagueCells, json);
    }

    public void SendNewInProgressCells(List<int> cells, bool showMsg) {
        JSONClass json = new JSONClass();
        json["x"].AsInt = 0;

        SendPlagueJson(cells, json, showMsg);
    }

    public void SendNewInfectedCells(List<int> cells, bool showMsg) {
        JSONClass json = new JSONClass();
        json["x"].AsInt = 1;

        SendPlagueJson(cells, json, showMsg);
    }

    public override void DeserializeAdditionalInfo(JSONClass json) {
        base.DeserializeAdditionalInfo(json);

        // The plague manager is created in MakePreparationsWhenGameIsReady, so that method must
        // have run first.
        if (m_PlagueManager != null) {
            m_PlagueManager.DeserializePlague(json);
        }
        else {
            Debug.LogError("DeserializeAdditionalInfo Error");
        }

        if (m_LandingManager != null) {
            m_LandingManager.Deserialize(json);
        }
        else {
            // The first payload creates the landing manager; later payloads update the same
            // instance.
            m_LandingManager = new LandingManager(this, json, m_LandingTime);
        }
    }

    private void ServerAddNewCells(JSONClass json) {
        JSONArray jsArr = json["c"].AsArray;

        int type = json["x"].AsInt;
        if (type == 0) //danger zone
        {
            if (json["s"].AsInt == 1) {
                m_PlagueManager.ShowWarningMessage();
            }

            for (int i = 0; i < jsArr.Count; ++i) {
                m_PlagueManager.AddInProgressZone(jsArr[i].AsInt);
            }
        }
        else {
            // Any type other than 0 is treated as infected. NewInfectedCellsWereAdded runs once
            // after the whole batch, not once per cell.
            if (json["s"].AsInt == 1) {
                m_PlagueManager.ShowPlagueMessage();
            }

            for (int i = 0; i < jsArr.Count; ++i) {
                m_PlagueManager.AddInfectedZone(jsArr[i].AsInt);
            }

            m_PlagueManager.NewInfectedCellsWereAdded();
        }
    }

    public override object[] MessageWasReceived(byte cmdId, MessageInfo info) {
        object[] obj = base.MessageWasReceived(cmdId, info);
        switch ((UnnyMessages) cmdId) {
            case UnnyMessages.ServerShips:
                // Both messages expect exactly one JSON object as payload; anything else is
                // reported through WrongParameterError. Ship data that arrives before the landing
                // manager exists is dropped.
                if (info.m_DataSize == 1 && obj[0] is JSONClass) {
                    if (m_LandingManager != null) {
                        m_LandingManager.ApplyShipsFromServer(obj[0] as JSONClass);
                    }
                }
                else {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages) cmdId).ToString());
                }

                break;
            case UnnyMessages.ServerAddPlagueCells:
                if (info.m_DataSize == 1 && obj[0] is JSONClass) {
                    ServerAddNewCells(obj[0] as JSONClass);
                }
                else {
                    UnnyNet.WrongParameterError(this, ((UnnyMessages) cmdId).ToString());
                }

                break;
        }

        return obj;
    }

    public override bool CanPlayAllAnnounces() {
        return false;
    }

    private void CreateLandingManager() {
        m_LandingManager = new LandingManager(this, m_ArenaManager.m_TeamsCount, m_LandingTime);
    }
}
