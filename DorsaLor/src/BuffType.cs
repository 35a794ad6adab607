/// <summary>
/// Kind of a buff. BuffBase.isBuffIncluded reads a value as the bit 1 &lt;&lt; value of a mask, and
/// BaseObject's auto-remove setters use bits 2 (immobilize), 3 (slowdown), 4 (stun) and 8 (silence),
/// so those four values are fixed. None = 0 is the plain buff that no mask names.
/// </summary>
public enum BuffType
{
	None = 0,
	BuffAddHP = 1,
	DebuffImmobilize = 2,
	DebuffSlowDown = 3,
	DebuffStun = 4,
	DebuffStunSpray = 5,
	DebuffCastingStun = 6,
	DebuffTakeDamage = 7,
	DebuffSilcence = 8,
	DebuffSlowDownUnbreakable = 9,
}
