/*
 * Uses the number of unlocked heroes as progress, rechecked whenever a character is created.
 */
using DorsaLor.Info;

public sealed class UnlockHeroesAchievement : AchievementProgressBase
{
	public UnlockHeroesAchievement(SimpleJSONExt.JSONClass json): base(json)
	{
		EventManager.m_CharacterCreated += PlayerHasProgress;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_CharacterCreated -= PlayerHasProgress;
	}

	public override int GetProgress(PlayerInfo player)
	{
		return GetUnlockedHeroesCount(player);
	}

	static int GetUnlockedHeroesCount(PlayerInfo player)
	{
		int total = 0;
		// Casts indexes 0 to 14 to HeroType and counts those that have a character, so progress
		// ranges from 0 to 15.
		for (int i = 0; i < 15; i++)
		{
			if (player.GetCharacter((HeroType) i) != null)
				total++;
		}
		return total;
	}
}
