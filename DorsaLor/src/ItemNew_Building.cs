/*
 * Inventory item that places a building of a given type and level. Activating it from the
 * inventory opens the placement helper rather than building at once. The keyed ActivateItem
 * overload then does the real construction on the side that makes decisions.
 */
using FENNOVO;
using UnityEngine;

public class ItemNew_Building : ItemNewToInventory
{
    public BuildingType m_BuildingType;
    public int m_Level;
    
    private string m_AssetName;

    public ItemNew_Building(SimpleJSONExt.JSONClass prms):base (prms, ItemNewType.Building)
    {
        m_BuildingType = EnumHelper.ParseEnum<BuildingType>((string) prms["b_type"]);
        // The level comes from "l" and the type from "b_type", which must match a BuildingType
        // name.
        m_Level = prms["l"].AsInt;

        // Computed once here, with "_Item" appended to the building's normal asset name.
        m_AssetName = PrefabManager.GetBuildingAssetName(m_BuildingType, m_Level) + "_Item";
    }

    public override string GetAssetPackageName()
    {
        return PrefabManager.GetSkinFromGroup(PrefabGroup.buildings);
    }

    public override string GetAssetName()
    {
        return m_AssetName;
    }

    public override InstanceErrors ActivateItem(GamePlayer player, ItemNewSlot slot, int key, byte rotation)
    {
        GameManager manager = player.m_MyGameManager;
        // Only the side that makes decisions checks and builds. Otherwise this returns NoError
        // without building anything.
        if (manager.IsResponsibleForDecisions())
        {
            BuildingManager bManager = manager.m_BuildingManager;
            // The check method depends on the building type and rejects the cell key before
            // anything is built.
            var checkHex = BuildingManager.GetAppropriateConstructionCheckMethod(m_BuildingType);

            if (!checkHex(key, bManager))
            {
                return InstanceErrors.WrongPosition;
            }
            BuildingPosition position = new BuildingPosition(key, bManager.GetPosition, bManager.GetRotation, rotation);
            BuildingBase newBuilding = bManager.ConstructBuildingInPosition(m_BuildingType, m_Level, position,
                manager.RequestInstanceId(), UnnyNet.RequestNetId(), player);
            if (newBuilding == null)
            {
                return InstanceErrors.BuildingConstructionError;
            }
        }

        return InstanceErrors.NoError;
    }

    public override InstanceErrors PlayerIsTryingToActivateItem(GamePlayer player, int slotNumber)
    {
        // A helper that still exists means a placement is already in progress, so a second one is
        // refused.
        if(ItemNewBuildingHelper.m_Instance != null)
        {
            return InstanceErrors.AlreadyHaveThisItem;
        }

        GameObject obj = new GameObject("Helper");
        ItemNewBuildingHelper helper = obj.AddComponent<ItemNewBuildingHelper>();
        helper.Init(player, slotNumber, this);

        return InstanceErrors.NoError;
    }

    public override Sprite GetItemImage()
    {
        return GUIPool.m_Instance.GetBuildingImg(m_BuildingType, m_Level);
    }
}
