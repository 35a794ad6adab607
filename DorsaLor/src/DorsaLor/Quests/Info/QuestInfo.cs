/*
 * Quest enums for reward kind, quest kind and the building a quest depends on, plus
 * ScrollTaskGroup and DailyQuestGroup in the nested namespaces DorsaLor.Quests.Info.ScrollTask and
 * DorsaLor.Quests.Info.DailyQuest, which this file's using directives import. Each enum defaults
 * to its first member: None for all but ScrollTaskGroup, whose default is SmallFree.
 */
using DorsaLor.Quests.Info.DailyQuest;
using DorsaLor.Quests.Info.ScrollTask;

namespace DorsaLor.Quests.Info
{   
    public enum RewardType
    {
        None,
        Magic,
        Crystals,
        Chest
    }

    public enum QuestType
    {
        None,
        Scripted,
        Regular,
        ScrollTask
    }

    public enum DependsOn
    {
        None,
        Storage,
        MainBuilding,
        ArenaPortal
    }

    namespace ScrollTask
    {
        public enum ScrollTaskGroup
        {
            SmallFree,
            Small,
            Medium,
            Big
        }
    }
    namespace DailyQuest
    {
        public enum DailyQuestGroup
        {
            None,
            Arena,
            Robbery
        }
    }
}
