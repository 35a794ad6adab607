/*
 * Checks how accounts and new heroes are stored in player prefs, which persist between tests. The
 * first test restores the region prefix, and the second removes both heroes it adds.
 */
using DorsaLor.Scripts;
using Xunit;

public class PrefsTests
{
	[Fact]
	public void AccountsAreStoredPerRegionAndANewOneKeepsThePreviousAsTheOldLogin()
	{
		// The prefix is saved so it can be put back at the end. Asia is cleared first so that it
		// starts with no account.
		string region = PlayerPrefsHelper.GetRegionPrefix();
		PlayerPrefsHelper.ClearAccountInfo("asia");
		PlayerPrefsHelper.SetRegionPrefix("brazil");
		PlayerPrefsHelper.SetLogin("11");
		PlayerPrefsHelper.SetPassword("p11");
		// A different login moves 11/p11 to the old login and password.
		PlayerPrefsHelper.SetNewAcc("12", "p12");
		Assert.Equal("12", PlayerPrefsHelper.GetLogin());
		Assert.Equal("11", PlayerPrefsHelper.GetOldLogin());
		Assert.Equal("p11", PlayerPrefsHelper.GetOldPassword());
		// The same account again changes nothing.
		PlayerPrefsHelper.SetNewAcc("12", "p12");
		Assert.Equal("11", PlayerPrefsHelper.GetOldLogin());

		PlayerPrefsHelper.SetRegionPrefix("asia");
		Assert.False(PlayerPrefsHelper.HasAccountInRegion("asia"));
		Assert.Equal("p12", PlayerPrefsHelper.GetPassword("brazil"));
		PlayerPrefsHelper.ClearAccountInfo("brazil");
		Assert.Null(PlayerPrefsHelper.GetLogin("brazil"));
		PlayerPrefsHelper.SetRegionPrefix(region);
	}

	[Fact]
	public void NewHeroesAreShownLowestTypeFirstUntilRemoved()
	{
		PlayerPrefsHelper.AddNewHero("p1", HeroType.Frost);
		PlayerPrefsHelper.AddNewHero("p1", HeroType.Electric);
		// Electric comes before Frost in HeroType, so it is shown first even though it was added
		// second.
		Assert.Equal(HeroType.Electric, PlayerPrefsHelper.GetFirstHeroToShow("p1"));
		Assert.False(PlayerPrefsHelper.AnyHeroesToShow("p2"));
		PlayerPrefsHelper.RemoveNewHero("p1", HeroType.Frost);
		PlayerPrefsHelper.RemoveNewHero("p1", HeroType.Electric);
		Assert.False(PlayerPrefsHelper.AnyHeroesToShow("p1"));
		// With no new heroes left, HeroType.Count comes back as the value for none.
		Assert.Equal(HeroType.Count, PlayerPrefsHelper.GetFirstHeroToShow("p1"));
	}
}
