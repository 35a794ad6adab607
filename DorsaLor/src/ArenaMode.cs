/// <summary>
/// The order follows StringBuffer.m_ArenaMode, with None at 0.
/// </summary>
public enum ArenaMode
{
	None,
	FreeForAll,
	TeamDeathMatch,
	CaptureTheFlag,
	TerritoryControl,
	Dungeon,
	MOBA,
	BattleRoyale,
	Train,
}
