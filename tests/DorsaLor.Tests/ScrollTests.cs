/*
 * Checks two scroll tables from the common parameters: the talent level cap each building level
 * allows, and the cost of the next scroll upgrade. Both tables are listed out of order and with
 * gaps.
 */
using SimpleJSONExt;
using Xunit;

public class ScrollTests
{
	[Fact]
	public void TalentLevelCapFollowsTheBuildingLevelWithMissingLevelsTakingTheOneBelow()
	{
		// Levels 1, 2 and 5 only, listed out of order; "usual" is another name of common.
		CommonParameters.BuildingTalentLevelsInfo caps = new CommonParameters.BuildingTalentLevelsInfo((JSONClass)JSONNode.Parse(
			"{\"childs\": {\"usual\": {\"childs\": {\"5\": {\"params\": {\"tlevelfrom\": 7, \"tlevelto\": 10}},"
			+ " \"1\": {\"params\": {\"tlevelfrom\": 1, \"tlevelto\": 3}}, \"2\": {\"params\": {\"tlevelfrom\": 4, \"tlevelto\": 6}}}}}}"));

		Assert.Equal(3, caps.GetMaxTalentLevel(ScrollRarity.Common, 1));
		// Building levels 3 and 4 are not listed, so level 4 takes level 2's cap of 6. Level 6
		// lies past the last listed level and gets 0, as do level 0 and an unlisted rarity.
		Assert.Equal(6, caps.GetMaxTalentLevel(ScrollRarity.Common, 4));
		Assert.Equal(10, caps.GetMaxTalentLevel(ScrollRarity.Common, 5));
		Assert.Equal(0, caps.GetMaxTalentLevel(ScrollRarity.Common, 6));
		Assert.Equal(0, caps.GetMaxTalentLevel(ScrollRarity.Common, 0));
		Assert.Equal(0, caps.GetMaxTalentLevel(ScrollRarity.Rare, 1));
		// The building level a talent level needs: the lowest whose cap reaches it.
		Assert.Equal(2, caps.GetNeededBuildingLevel(ScrollRarity.Common, 5));
		Assert.Equal(5, caps.GetNeededBuildingLevel(ScrollRarity.Common, 7));
		Assert.Equal(0, caps.GetNeededBuildingLevel(ScrollRarity.Common, 11));
	}

	[Fact]
	public void AnUpgradeCostsTheNextLevelsPriceAndScrollsAndTheLastLevelHasNone()
	{
		CommonParameters.UpgradeScrollsInfo prices = new CommonParameters.UpgradeScrollsInfo((JSONClass)JSONNode.Parse(
			"{\"childs\": {\"epic\": {\"childs\": {\"2\": {\"params\": {\"time\": 60, \"scrollscount\": 4, \"pricemagic\": 500}},"
			+ " \"1\": {\"params\": {\"time\": 0, \"scrollscount\": 0}}}}}}"));

		// From level 1 the next entry is level 2's: time 60, 4 scrolls, 500 magic. Level 2 is the
		// last, so it has no next.
		CommonParameters.UpgradeScrollInfo next = prices.GetScrollInfoForNextLevel(ScrollRarity.Epic, 1);
		Assert.Equal(60, next.GetTime());
		Assert.Equal(4, next.GetScrolls());
		Assert.Equal(500, next.GetPrice().GetMagicCountInPrice());
		Assert.Equal(2, prices.GetMaxUpgradeLevel(ScrollRarity.Epic));
		Assert.Null(prices.GetScrollInfoForNextLevel(ScrollRarity.Epic, 2));
		Assert.Null(prices.GetScrollInfoForNextLevel(ScrollRarity.Legendary, 1));
	}
}
