/// <summary>
/// Which side an area spell acts on, as the int target flag that SetSpellCastAreaFlag takes;
/// combined with OR. The same bits as SpellCastArea.FriendFlag and EnemyFlag.
/// </summary>
public static class EnumPlayersSpells
{
	public const int ALLY = SpellCastArea.FriendFlag;

	public const int ENEMY = SpellCastArea.EnemyFlag;
}
