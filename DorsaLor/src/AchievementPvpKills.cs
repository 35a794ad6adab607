/*
 * Uses player kills on an arena as progress, optionally limited to one enemy hero class. Without
 * enemy_heroclass in the JSON the enemy type stays HeroType.Count, which this class treats as no
 * filter. Each kill event rechecks completion for the killer.
 */
using DorsaLor.Info;
using System.Collections.Generic;

public class AchievementPvpKills : AchievementPlayerArenaProgress
{
	HeroType m_EnemyType = HeroType.Count;

	public AchievementPvpKills(SimpleJSONExt.JSONClass json): base(json)
	{
		if (json.ContainsKey("enemy_heroclass"))
		{
			m_EnemyType = EnumHelper.ParseEnum<HeroType>(json["enemy_heroclass"].Value);
		}
		EventManager.m_PlayerKilledPlayer += PlayerKilledPlayer;
	}

	public override string GetDescriptionLocalizationKey()
	{
		if (m_EnemyType == HeroType.Count)
		{
			return base.GetDescriptionLocalizationKey();
		}
		// A filtered achievement uses its description key with an _h suffix, so key k becomes k_h.
		return base.GetDescriptionLocalizationKey() + "_h";
	}
	
	public override string InsertParametersInLocalization(string loc)
	{
		if (m_EnemyType == HeroType.Count)
		{
			return base.InsertParametersInLocalization(loc);
		}
		return base.InsertParametersInLocalization(loc)
			.Replace("[enemy_heroclass]", "<color=#ffff00>" + LocalizationManager.GetHeroLocalization(m_EnemyType) + "</color>");
	}

	public override int GetProgress(PlayerInfo player)
	{
		if (player.PlayerStatistics != null)
		{
			// Arena name and own hero type come from the base class; the enemy type, possibly
			// Count, is passed through unchanged.
			int killEnemyHeroTotalFB = player.PlayerStatistics.GetTotalPVPKills(m_ArenaName, m_HeroType, m_EnemyType);
			
			return killEnemyHeroTotalFB;
		}
		return 0;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_PlayerKilledPlayer -= PlayerKilledPlayer;
	}

	void PlayerKilledPlayer(PlayerInfo killer, PlayerInfo victim, List<PlayerInfo> supList)
	{
		CheckForCompilation(killer);
	}
}
