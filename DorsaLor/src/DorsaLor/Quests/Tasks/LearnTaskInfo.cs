/*
 * Learn task read from JSON: the level "l" defaults to 1 and the count "count" to 0, and its
 * Required stays the base value of 1.
 */
using SimpleJSONExt;

namespace DorsaLor.Quests.Tasks
{
    public class LearnTaskInfo : BaseTaskInfo
    {
        public LearnTaskInfo(JSONClass data) : base(data)
        {
            Level = data.ContainsKey("l") ? data["l"].AsInt : 1;
            Count = data.ContainsKey("count") ? data["count"].AsInt : 0;
        }

        public int Level { get; private set; }

        public int Count { get; private set; }
    }
}
