/*
 * Uses destroyed buildings of one type, parsed from the JSON b_type field, as progress. Every
 * building-destroyed event rechecks completion for the destroying player, whatever the destroyed
 * building's type. Progress, however, reads only the configured type's tally from statistics, or 0
 * without statistics.
 */
using DorsaLor.Info;

public class AchievementPlayerDestroyedBuilding : AchievementProgressBase
{
	public BuildingType m_Type;
	public AchievementPlayerDestroyedBuilding(SimpleJSONExt.JSONClass json): base(json)
	{
		m_Type = EnumHelper.ParseEnum<BuildingType>((string)json["b_type"]);
		EventManager.m_PlayerDestroyedBuilding += PlayerDestroyedBuilding;
	}

	public override int GetProgress(PlayerInfo player)
	{
		if (player.PlayerStatistics != null)
		{
			return player.PlayerStatistics.GetDestroyedBuildings(m_Type);
		}
		return 0;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_PlayerDestroyedBuilding -= PlayerDestroyedBuilding;
	}

	void PlayerDestroyedBuilding(PlayerInfo player, BuildingBase building)
	{
		CheckForCompilation(player);
	}

	public override string InsertParametersInLocalization(string loc)
	{
		string res = base.InsertParametersInLocalization(loc);
		// The localized name of the configured type replaces [b_type], in yellow.
		return res.Replace("[b_type]", "<color=#ffff00>" + LocalizationManager.GetBuildingLocalization(m_Type) + "</color>");
	}
}
