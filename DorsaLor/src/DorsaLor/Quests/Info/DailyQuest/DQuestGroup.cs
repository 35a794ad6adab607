/*
 * Pairs a DailyQuestGroup value with a list of the daily quests attached to it; Parse only
 * forwards to the constructor, and the list starts empty until AddQuest fills it.
 */
using SimpleJSONExt;
using System.Collections.Generic;

namespace DorsaLor.Quests.Info.DailyQuest
{
    public class DQuestGroup
    {
        public DailyQuestGroup Group { get; private set; }
        public List<DailyQuestCommonInfo> Quests { get; private set; }

        public DQuestGroup( DailyQuestGroup gr, JSONClass data )
        {
            this.Group = gr;
            this.Quests = new List<DailyQuestCommonInfo>();
        }

        public static DQuestGroup Parse( DailyQuestGroup gr, JSONClass data )
        {
            return new DQuestGroup( gr, data );
        }

        public void AddQuest( DailyQuestCommonInfo info )
        {
            this.Quests.Add( info );
        }
    }
}
