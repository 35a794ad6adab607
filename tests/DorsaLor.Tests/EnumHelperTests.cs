/*
 * Checks that ParseEnum reads a member by name and returns the enum's default for unknown names.
 */
using Xunit;

public class EnumHelperTests
{
	[Fact]
	public void ParseEnumReadsAStoredNameAndFallsBackToTheZeroValue()
	{
		Assert.Equal(ScrollRarity.Rare, EnumHelper.ParseEnum<ScrollRarity>("Rare"));
		Assert.Equal(default(ScrollRarity), EnumHelper.ParseEnum<ScrollRarity>("NoSuchRarity"));
	}
}
