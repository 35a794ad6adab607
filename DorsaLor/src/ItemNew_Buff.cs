/*
 * Base for buff items. Activating one applies the buff that a subclass supplies, and only on the
 * side that makes decisions; the map icon is looked up by runtime type name.
 */
using FENNOVO;
using UnityEngine;

public class ItemNew_Buff : ItemNewToInventory
{
    public ItemNew_Buff(SimpleJSONExt.JSONClass prms) : base(prms, ItemNewType.Buff)
    {
    }

    public override string GetAssetPackageName()
    {
        return PrefabManager.GetSkinFromGroup(PrefabGroup.arenastuff);
    }

    protected virtual BuffBase GetBuff(GamePlayer player)
    {
        return null;
    }

    public override InstanceErrors ActivateItem(GamePlayer player, ItemNewSlot slot)
    {
        if (player.m_MyGameManager.IsResponsibleForDecisions())
        {
            player.AddBuffWithSync(GetBuff(player));
        }
        
        // Returns NoError on both sides, so the slot loses a stack even where no buff was applied
        // locally.
        return InstanceErrors.NoError;
    }

    public override Sprite GetItemImage()
    {
        // GetType().ToString() yields the concrete class name, so each subclass needs an icon
        // registered under that name.
        return GUIPool.m_Instance.GetMapBuffIcon(GetType().ToString());
    }
}
