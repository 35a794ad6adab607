/*
 * Completes when the player, on their own planet, has enough buildings of one type at a required
 * level. The constructor reads level, count and type from JSON and subscribes to
 * finished-construction events. Each such event asks the landlord's achievement list to complete
 * this id if the check passes. PrepareToDestroy removes that subscription.
 */
using DorsaLor.Info;

public class AchievementBuildingLevel : AchievementBase
{
	readonly ushort m_RequiredLevel;
	readonly BuildingType m_Type;
	readonly int m_Count;

	public AchievementBuildingLevel(SimpleJSONExt.JSONClass json): base(json)
	{
		// The JSON int is cast to ushort unchecked, so values outside 0..65535 wrap around.
		m_RequiredLevel = (ushort)json["l"].AsInt;
		m_Count = json["count"].AsInt;
		m_Type = EnumHelper.ParseEnum<BuildingType>((string)json["b_type"]);
		EventManager.m_ConstructionCallback += ConstructionFinished;
	}

	public override bool IsAchievementComplete(PlayerInfo info, GamePlayer gamePlayer)
	{
		if(!info.IsOnMyPlanet()) return false;
		return info.BuildingManager.DoIHaveBuilding(m_Type, m_RequiredLevel, m_Count);
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_ConstructionCallback -= ConstructionFinished;
	}

	void ConstructionFinished(BuildingBase building)
	{
		if (building.m_MyGameManager.m_LandLord != null
			&& building.m_MyGameManager.m_LandLord.PlayerAchievements != null
			&& IsAchievementComplete(building.m_MyGameManager.GetPlayerInfo(null), null))
		{
			building.m_MyGameManager.m_LandLord.PlayerAchievements.AskForAchievementComplete(m_AchId);
		}
	}

	public override string InsertParametersInLocalization(string loc)
	{
		string res = base.InsertParametersInLocalization(loc);
		res = res.Replace("[l]", "<color=#ffff00>" + m_RequiredLevel.ToString() + "</color>");
		// Both the level and the localized building type replace their placeholders wrapped in
		// yellow color tags.
		return res.Replace("[b_type]", "<color=#ffff00>" + LocalizationManager.GetBuildingLocalization(m_Type) + "</color>");
	}
}
