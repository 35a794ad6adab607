using SimpleJSONExt;
using Xunit;

public class AchievementTests
{
	// The achievements list as the list server sends it: id -> {"params": {...}}.
	const string c_Config = @"{
		""1"": {""params"": {""atype"": "" CollectGold "", ""s"": 10, ""childs"": [2, 3]}},
		""2"": {""params"": {""atype"": ""StealGold"", ""s"": 5}},
		""3"": {""params"": {""atype"": ""CollectGold"", ""enable"": 0}},
		""4"": {""params"": {""atype"": ""StealGold"", ""Crystals"": ""7""}},
		""5"": {""name"": ""no params""}
	}";

	[Fact]
	public void PrepareAchievementsReadsTheConfigAndKeepsChildrenOutOfTheInitialList()
	{
		AchievementManager.PrepareAchievements((JSONClass)JSONNode.Parse(c_Config));

		// 2 and 3 are children of 1, so they stay out. 5 stays in even though it has no params.
		Assert.Equal(new[] { 1, 4, 5 }, AchievementManager.m_InitialAchievements);
		Assert.Equal(10, AchievementManager.GetAchScores(1));
		Assert.Equal(7, AchievementManager.GetAchCrystals(4));
		// 3 has enable 0 and cannot be found by its id.
		Assert.Null(AchievementManager.GetAchieveByID(3));
		Assert.Equal(2, AchievementManager.GetAchieveByID(1).GetStarsCount());
	}
}
