/// <summary>
/// Values are implicit and index StringBuffer's m_MobType. MobManager reads the NPC list by the
/// member names, so a name must match its key there.
/// </summary>
public enum MobType
{
	Melee,
	Mage,
	Siege,
	Explode,
	Goblin,
	PumpkinBoss,
	Count,

	MobTypesMax = Count,
}
