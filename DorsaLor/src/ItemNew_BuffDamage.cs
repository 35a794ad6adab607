/// <summary>
/// Damage buff item: shows the damage buff visual and, when activated, applies the map damage buff
/// taken from the game manager's m_ZeroPlayer.
/// </summary>
public class ItemNew_BuffDamage : ItemNew_Buff
{
    public ItemNew_BuffDamage(SimpleJSONExt.JSONClass prms) : base(prms)
    {
    }

    public override string GetAssetName()
    {
        return StringBuffer.GetStringFromEnum(PrefabArenaStuff.Buff_IncDamage_Visual);
    }

    protected override BuffBase GetBuff(GamePlayer player)
    {
        return player.m_MyGameManager.m_ZeroPlayer.GetMapBuffDamage();
    }
}
