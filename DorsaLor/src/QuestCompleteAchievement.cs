/*
 * Ties one achievement to one quest. The constructor subscribes to the quest-completed event, each
 * matching completion asks the player's achievements to complete this id, and PrepareToDestroy
 * unsubscribes so the handler stops running.
 */
using DorsaLor.Info;
using DorsaLor.Quests;

public sealed class QuestCompleteAchievement: AchievementBase
{
	readonly int m_QuestId;

	public QuestCompleteAchievement(SimpleJSONExt.JSONClass json): base(json)
	{
		// "q_id" also selects the quest text for [q_id].
		m_QuestId = json["q_id"].AsInt;
		EventManager.m_QuestCompleted += OnQuestComplete;
	}

	public int GetQuestid()
	{
		return m_QuestId;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_QuestCompleted -= OnQuestComplete;
	}

	void OnQuestComplete(PlayerInfo playerInfo, int questId)
	{
		// Only the matching quest id asks for completion. The request is sent without calling
		// IsAchievementComplete.
		if (questId == m_QuestId && playerInfo.GameManager.m_LandLord.PlayerAchievements != null)
		{
			playerInfo.GameManager.m_LandLord.PlayerAchievements.AskForAchievementComplete(m_AchId);
		}
	}

	public override string InsertParametersInLocalization(string loc)
	{
		string res = base.InsertParametersInLocalization(loc);
		// The base replacements run first, then the quest's localized name is inserted in yellow
		// color markup.
		return res.Replace("[q_id]", "<color=#ffff00>" + LocalizationManager.GetQuestLocalization(m_QuestId) + "</color>");
	}

	public override bool IsAchievementComplete(PlayerInfo info, GamePlayer gamePlayer)
	{
		if (info == null || info.PlayerQuests == null)
			return false;

		// A quest id that GetActiveQuestById does not return gives false, even if that quest was
		// finished earlier.
		QuestBase q = info.PlayerQuests.GetActiveQuestById(m_QuestId);
		if (q != null && q.IsComplete())
			return true;

		return false;
	}
}
