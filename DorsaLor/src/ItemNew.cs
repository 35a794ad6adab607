/*
 * Defines the shared base for items that can be dropped, picked up and activated. Each item reads
 * its weight and an optional stack limit from its JSON params. The base hooks are neutral: picking
 * up is always allowed, and both activation overloads fail with WrongParameters until a subclass
 * overrides them.
 */
using UnityEngine;

public abstract class ItemNew
{
    public int m_ItemId;
    public int m_Weight;
    /// <summary>
    /// Defaults to 1 and is replaced only when the params contain "count".
    /// </summary>
    public readonly ushort m_MaxStacksCount = 1;
    private readonly ItemNewType m_ItemNewType;
    public ItemNew(SimpleJSONExt.JSONClass prms, ItemNewType type)
    {
        m_ItemNewType = type;

        if(prms.ContainsKey("count"))
            m_MaxStacksCount = (ushort)prms["count"].AsInt;
        m_Weight = prms["weight"].AsInt;
    }

    public ItemNewType GetItemType()
    {
        return m_ItemNewType;
    }

    public virtual string GetAssetName()
    {
        return null;
    }

    public virtual string GetAssetPackageName()
    {
        return null;
    }

    public virtual InstanceErrors CanPickUp(GamePlayer player, ItemNewSlot slot)
    {
        return InstanceErrors.NoError;
    }

    /// <summary>
    /// Adds no pick-up effect of its own and only repeats the CanPickUp check.
    /// </summary>
    public virtual InstanceErrors TryToPickUp(GamePlayer player, ItemNewSlot slot)
    {
       return CanPickUp(player, slot);
    }

    public virtual InstanceErrors ActivateItem(GamePlayer player, ItemNewSlot slot)
    {
        return InstanceErrors.WrongParameters;
    }

    public virtual InstanceErrors ActivateItem(GamePlayer player, ItemNewSlot slot, int key, byte rotation)
    {
        return InstanceErrors.WrongParameters;
    }

    /// <summary>
    /// On the side that makes decisions, the slot is activated at once and its real result is
    /// returned. Otherwise a request is sent with the player's callback, and NoError means only
    /// that the request went out, not that the item was used.
    /// </summary>
    public virtual InstanceErrors PlayerIsTryingToActivateItem(GamePlayer player, int slotNumber)
    {
        GameManager manager = player.m_MyGameManager;
        if (manager.IsResponsibleForDecisions())
        {
            GUIEventManager.OnActivateItemWaitFinish();
            return player.ActivateSlotItem(slotNumber);
        }
        else
        {
            manager.m_RequestManager.ActivateItemRequest(slotNumber, player.ActivateItemRequestCallback);
        }
        return InstanceErrors.NoError;
    }

    public virtual int GetItemLevel()
    {
        return 0;
    }

    public virtual Sprite GetItemImage()
    {
        return null;
    }

    public enum ItemNewType
    {
        Spell=0,
        Building,
        Buff,
        Weapon,
    }
}
