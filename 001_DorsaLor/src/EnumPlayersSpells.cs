using System;

/// <summary>
/// Which side an area spell acts on; combined with OR. The same bits as SpellCastArea.FriendFlag
/// and EnemyFlag.
/// </summary>
[Flags]
public enum EnumPlayersSpells
{
	ALLY = 1,
	ENEMY = 2,
}
