/*
 * Whether a league change is a promotion, a demotion or neither.
 */
namespace DorsaLor.League
{
    public enum LeagueState
    {
        None,
        Promotion,
        Demotion
    }
}
