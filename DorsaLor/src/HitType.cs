using System;

/// <summary>
/// Bits of the hit flag a spell effect carries: the same bits as ElementBase.DamageFlagEnemy and
/// DamageFlagBlock.
/// </summary>
[Flags]
public enum HitType : byte
{
	Attack = ElementBase.DamageFlagEnemy,
	Block = ElementBase.DamageFlagBlock,
}
