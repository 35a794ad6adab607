/// <summary>
/// Outcome of a match, logged by ArenaComplete and BattleRoyaleComplete events.
/// </summary>
public enum ArenaResult
{
	Won,
	FlawlessVictory,
	Lost,
	Draw,
}
