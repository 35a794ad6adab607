/*
 * Tests the achievements code: one test parses a sample config and checks which ids start the list
 * and which values are read, the other sets up three star images and checks which get the lit
 * sprite.
 */
using SimpleJSONExt;
using UnityEngine;
using UnityEngine.UI;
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

		// Ids 2 and 3, named in 1's childs, are expected left out; 5 has no params yet stays.
		Assert.Equal(new[] { 1, 4, 5 }, AchievementManager.m_InitialAchievements);
		Assert.Equal(10, AchievementManager.GetAchScores(1));
		// Crystals comes as the string "7" and is expected back as the number 7.
		Assert.Equal(7, AchievementManager.GetAchCrystals(4));
		// Id 3 has enable 0, and its lookup is expected to give null.
		Assert.Null(AchievementManager.GetAchieveByID(3));
		Assert.Equal(2, AchievementManager.GetAchieveByID(1).GetStarsCount());
	}

	[Fact]
	public void StarsLightTheReceivedLevelsAndThoseWaitingToBeClaimed()
	{
		// The first of three levels is shown; it and the second are complete, neither received.
		Sprite lit = new Sprite();
		FENNOVO.StarsInfo stars = new GameObject("Stars").AddComponent<FENNOVO.StarsInfo>();
		stars.m_Stars = new FENNOVO.StarInfo[3];
		for (int i = 0; i < stars.m_Stars.Length; i++)
		{
			GameObject star = new GameObject("Star" + i);
			star.AddComponent<Image>();
			star.AddComponent<Animator>();
			stars.m_Stars[i] = star.AddComponent<FENNOVO.StarInfo>();
			stars.m_Stars[i].m_DualStateImage = star.AddComponent<FENNOVO.DualStateImage>();
			stars.m_Stars[i].m_DualStateImage.m_Active = lit;
		}

		// With level 1 received and claim level 2, stars 0 and 1 should be lit and star 2 left
		// without a sprite.
		stars.SetCount(new FENNOVO.GUICanvasAchievements.AchievementGUIData { m_Level = 1, m_ClaimLevel = 2, m_MaxLevel = 3, m_Complete = true });

		Assert.Same(lit, stars.m_Stars[0].GetComponent<Image>().sprite);
		Assert.Same(lit, stars.m_Stars[1].GetComponent<Image>().sprite);
		Assert.Null(stars.m_Stars[2].GetComponent<Image>().sprite);
	}
}
