/*
 * Hex arena game mode: only swaps in BuildingManagerArena for its buildings.
 */
using UnityEngine;

public class GameManagerHex : GameManager {
    protected override BuildingManager AddBuildingManager() {
        GameObject buildingsGO = new GameObject("Buildings");
        return buildingsGO.AddComponent<BuildingManagerArena>();
    }
}
