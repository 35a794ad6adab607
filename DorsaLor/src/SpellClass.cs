/*
 * Each member is one distinct bit, so values combine with bitwise OR, for example Attack | Debuff
 * is 0x11.
 */
using System;

[Flags]
public enum SpellClass
{
	Attack		= 0x01,
	Neutral		= 0x02,
	Heal		= 0x04,
	Buff		= 0x08,
	Debuff		= 0x10,
	Passive		= 0x20,
}
