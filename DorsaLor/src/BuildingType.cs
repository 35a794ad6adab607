/// <summary>
/// The values up to Count follow StringBuffer.m_BuildingType (the building data's names), which
/// the server and the tables index by number. Len is the size of the per-type tables.
/// </summary>
public enum BuildingType
{
	MainHouse,
	GoldMine,
	MagicMine,
	HeroAltar,
	CreaturesPortal,
	House,
	ArenaPortal,
	Rocket,
	MagicWall,
	Tower,
	Mortair,
	FrostTower,

	Decorations,
	Obstacle,

	Wall,
	Gates,
	MagicCore,

	AntimageHouse,
	FireHouse,
	WaterHouse,
	EarthHouse,
	AirHouse,

	Laboratory,
	Market,
	MOBA_Tower,
	MOBA_Base,
	Team_Boss,
	TowerBasement,
	MailBox,
	LandingPoint,

	Env_Halloween1,
	Env_Halloween2,
	Env_Christmas1,
	Env_Christmas2,

	Trap_Spikes,
	Trap_Bomb,
	Trap_Trampoline,
	Trap_Trap,
	PVP_Gold,
	PVP_Platinum,
	PVP_Champion,

	Count,
	Len = Count,

	ResearchCenter,
	LibraryOfTraining,
}
