using System;

/// <summary>
/// Target flag of SpellCastArea: the same bits as SpellCastArea.FriendFlag (1) and EnemyFlag (2).
/// </summary>
[Flags]
public enum CastSpellAreaFlag
{
	Buff = SpellCastArea.FriendFlag,
	Damage = SpellCastArea.EnemyFlag,
}
