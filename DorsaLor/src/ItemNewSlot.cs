/// <summary>
/// Pairs an item definition with a stack count: the unit that players pick up, serialize and
/// activate. Building it from an id looks the item up in ItemNewManager, which leaves m_Item null
/// when the id is not registered. Pick-up and activation are passed on to the item with this slot
/// as an argument. A successful activation of either kind removes one stack. Serialize writes only
/// "count" and "item_id".
/// </summary>
public class ItemNewSlot
{
    public ItemNew m_Item;
    public ushort m_StacksCount = 0;

    public ItemNewSlot(ItemNew item, ushort count)
    {
        m_Item = item;
        m_StacksCount = count;
    }

    public ItemNewSlot(int itemId, ushort count)
    {
        m_Item = ItemNewManager.GetItemById(itemId);
        m_StacksCount = count;
    }

    public int GetItemId()
    {
        return m_Item.m_ItemId;
    }

    public SimpleJSONExt.JSONClass Serialize()
    {
        SimpleJSONExt.JSONClass jSon = new SimpleJSONExt.JSONClass();
        jSon["count"].AsInt = m_StacksCount;
        jSon["item_id"].AsInt = GetItemId();
        return jSon;
    }

    public InstanceErrors CanPickUp(GamePlayer player)
    {
        return m_Item.CanPickUp(player, this);
    }

    public InstanceErrors TryToPickUp(GamePlayer player)
    {
        return m_Item.TryToPickUp(player, this);
    }

    public InstanceErrors ActivateItem(GamePlayer player)
    {
        InstanceErrors res = m_Item.ActivateItem(player, this);
        if (res == InstanceErrors.NoError)
        {
            m_StacksCount--;
        }
        return res;
    }

    public InstanceErrors ActivateItem(GamePlayer player, int key, byte rotation)
    {
        InstanceErrors res = m_Item.ActivateItem(player, this, key, rotation);
        if (res == InstanceErrors.NoError)
        {
            m_StacksCount--;
        }
        return res;
    }
}
