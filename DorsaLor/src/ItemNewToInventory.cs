/// <summary>
/// Sends pick-up through the player's inventory, so CanTakeItem and TryToTakeItem on the player
/// decide whether the slot fits. The add sound plays after every attempt, whatever the result.
/// </summary>
public abstract class ItemNewToInventory : ItemNew
{
    public ItemNewToInventory(SimpleJSONExt.JSONClass prms, ItemNewType type) : base(prms, type)
    {
    }

    public override InstanceErrors CanPickUp(GamePlayer player, ItemNewSlot slot)
    {
        return player.CanTakeItem(slot);
    }

    public override InstanceErrors TryToPickUp(GamePlayer player, ItemNewSlot slot)
    {
        InstanceErrors res = player.TryToTakeItem(slot);
        PlanetAmbientSounds.PlayItemAddDefault();
        return res;
    }
}
