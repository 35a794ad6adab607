/*
 * Loads a small quest list, then checks which quest object each id yields and which quests hang
 * under quest 1.
 */
using DorsaLor.Quests;
using DorsaLor.Quests.Scripted;
using SimpleJSONExt;
using Xunit;

public class QuestTests
{
	[Fact]
	public void QuestsAreBuiltByTheirClassNameAndLinkedToParentsOnlyWhenAllParentsAreListed()
	{
		// Quest 1 has no class, quests 2 to 5 name a class (real or not), and quest 6 is switched
		// off. A parent is given either as a single "parent" or as a "parents" array.
		QuestsManager.PrepareQuests((JSONClass)JSONNode.Parse("{\"ScrollTaskGroups\": {}, \"ScrollTasks\": {}, \"NewQuests\": {"
			+ "\"1\": {\"params\": {\"questtype\": \"Regular\"}},"
			+ "\"2\": {\"params\": {\"questtype\": \"Regular\", \"class\": \"QuestMailConfirmation\", \"parent\": 1}},"
			+ "\"3\": {\"params\": {\"questtype\": \"Regular\", \"class\": \"QuestUnknown\"}},"
			+ "\"4\": {\"params\": {\"questtype\": \"Scripted\", \"class\": \"QuestDealDamage\", \"parents\": [1, 9]}},"
			+ "\"5\": {\"params\": {\"questtype\": \"Scripted\", \"class\": \"QuestUnknown\", \"parent\": 1}},"
			+ "\"6\": {\"params\": {\"questtype\": \"Regular\", \"enable\": 0}}}}"));

		// A regular quest without a class is a plain QuestBase, and one with a known class is
		// built as that class.
		Assert.IsType<QuestBase>(QuestsManager.GetQuestById(1, QuestStatus.Incomplete, null, null));
		Assert.IsType<QuestMailConfirmation>(QuestsManager.GetQuestById(2, QuestStatus.Incomplete, null, null));
		// An unknown class: no regular quest, the plain scripted one.
		Assert.Null(QuestsManager.GetQuestById(3, QuestStatus.Incomplete, null, null));
		// A scripted quest with a known class is still built when one of its parents is not
		// listed.
		Assert.IsType<QuestDealDamage>(QuestsManager.GetQuestById(4, QuestStatus.Incomplete, null, null));
		Assert.IsType<QuestScripted>(QuestsManager.GetQuestById(5, QuestStatus.Incomplete, null, null));
		// Setting enable to 0 yields no quest at all.
		Assert.Null(QuestsManager.GetQuestById(6, QuestStatus.Incomplete, null, null));

		// Quest 4 names a parent that is not listed, so it hangs under none.
		Assert.Equal(new[] { 2, 5 }, QuestsManager.GetAllChildren(1).ConvertAll(q => q.QuestId));
	}
}
