using System.IO;
using SimpleJSONExt;
using UnityEngine;
using Xunit;

public class CrystalPriceTests
{
	[Fact]
	public void SpeedUpAndResourcePricesRunAlongTheirBandsFromTheAdminParameters()
	{
		GameHelper helper = new GameObject("Network").AddComponent<GameHelper>();
		helper.enabled = false;
		helper.m_CheckingUpdates = true;
		CommonParameters.PrepareParameters((JSONClass)JSONNode.Parse(File.ReadAllText(HeroGame.DataFile("dictionary/release/adminparams/adminparams_v1.json"))));

		// Speed-ups: 1 a minute, 20 an hour, 260 a day, 1000 a week, straight lines between;
		// up to ten minutes they are free in the tutorial.
		DorsaLor.Info.PlayerInfo player = new ProfileGame("{\"statistics\": {}}").m_Manager.m_LandLord;
		Assert.Equal(0, CommonParameters.GetPriceForTime(30, player));
		player.PlayerStatistics.TutorialComplete();
		Assert.Equal(0, CommonParameters.GetPriceForTime(0, player));
		Assert.Equal(1, CommonParameters.GetPriceForTime(30, player));
		Assert.Equal(10, CommonParameters.GetPriceForTime(1830, null));
		Assert.Equal(20, CommonParameters.GetPriceForTime(3600, null));
		Assert.Equal(265, CommonParameters.GetPriceForTime(90000, null));
		// Rockets have their own, cheaper line.
		Assert.Equal(200, CommonParameters.GetPriceForRocketTime(86400));
		// Energy: a started minute costs a full one, longer waits are prorated.
		Assert.Equal(1, CommonParameters.GetEnergySpeedUpPrice(30));
		Assert.Equal(2, CommonParameters.GetEnergySpeedUpPrice(150));
		// Resources: at least 1, then from "first" up to 180..600, from "second" 600 more per step to "third".
		Assert.Equal(1, CommonParameters.GetPriceForResources(0));
		Assert.Equal(390, CommonParameters.GetPriceForResources(2));
		Assert.Equal(900, CommonParameters.GetPriceForResources(4));
	}
}
