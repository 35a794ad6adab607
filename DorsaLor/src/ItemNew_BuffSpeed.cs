/// <summary>
/// Speed buff item: shows the speed buff visual and, when activated, applies the map speed buff
/// taken from the game manager's m_ZeroPlayer.
/// </summary>
public class ItemNew_BuffSpeed : ItemNew_Buff
{
    public ItemNew_BuffSpeed(SimpleJSONExt.JSONClass prms) : base(prms)
    {
    }

    public override string GetAssetName()
    {
        return StringBuffer.GetStringFromEnum(PrefabArenaStuff.Buff_Speed_Visual);
    }

    protected override BuffBase GetBuff(GamePlayer player)
    {
        return player.m_MyGameManager.m_ZeroPlayer.GetMapBuffSpeed();
    }
}
