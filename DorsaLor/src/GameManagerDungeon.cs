/*
 * Dungeon game mode: builds its buildings with BuildingManagerDungeon and reports no mob as an
 * enemy.
 */
using UnityEngine;

public class GameManagerDungeon : GameManager {
    protected override BuildingManager AddBuildingManager() {
        GameObject buildingsGO = new GameObject("Buildings");
        return buildingsGO.AddComponent<BuildingManagerDungeon>();
    }

    public override bool IsMyEnemyMob(BaseObject.MobTag target) {
        return false;
    }
}
