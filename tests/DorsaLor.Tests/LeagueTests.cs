using DorsaLor.League;
using SimpleJSONExt;
using Xunit;

public class LeagueTests
{
	[Fact]
	public void InstantPromotionNeedsTheNextDivisionsMarksAndIsClosedAtZeroAndAtTheTop()
	{
		JSONClass json = (JSONClass)JSONNode.Parse("{\"LeagueUpdate\": {\"params\": {\"weekday\": 1}}}");
		foreach (League league in System.Enum.GetValues(typeof(League)))
			json["League_" + league] = JSONNode.Parse("{\"params\": {}, \"childs\": {\"InstantUp\": {\"childs\": {"
				+ "\"1\": {\"params\": {\"count\": 0}}, \"2\": {\"params\": {\"count\": 20}}, \"3\": {\"params\": {\"count\": 30}}}}}}");
		json["League_Silver"]["childs"]["InstantUp"]["childs"]["3"]["params"]["count"].AsInt = 50;
		CommonParameters.LeguesInfo leagues = new CommonParameters.LeguesInfo(json);

		// Division 3 climbs to division 2 of the same league.
		Assert.False(leagues.CanInstantUp(League.Bronze, 3, 19));
		Assert.True(leagues.CanInstantUp(League.Bronze, 3, 20));
		// Division 2 climbs to division 1, whose 0 offers no instant promotion.
		Assert.False(leagues.CanInstantUp(League.Bronze, 2, 1000));
		Assert.Equal(0, leagues.GetMarksForInstantUp(League.Bronze, 2));
		// Division 1 climbs into the lowest division of the next league.
		Assert.Equal(50, leagues.GetMarksForInstantUp(League.Bronze, 1));
		Assert.True(leagues.CanInstantUp(League.Bronze, 1, 50));
		// A division past the list and the top of the last league have no promotion.
		Assert.False(leagues.CanInstantUp(League.Gold, 9, 1000));
		Assert.False(leagues.CanInstantUp(League.Champions, 1, 1000));
	}
}
