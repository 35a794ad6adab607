/*
 * Planet-attack-win action task whose progress target is Count from "count", default 1. Total is
 * true only when "totalCount" is present and exactly 1, so a value of 5 gives false.
 */
using SimpleJSONExt;

namespace DorsaLor.Quests.Tasks
{
    public class WinInPlanetAttackTaskInfo : ActionTaskInfo
    {
        public WinInPlanetAttackTaskInfo(JSONClass data) : base(data)
        {
            Count = data.ContainsKey("count") ? data["count"].AsInt : 1;
            Total = data.ContainsKey("totalCount") && data["totalCount"].AsInt == 1;
        }

        public int Count { get; private set; }

        public override bool HasProgress
        {
            get { return true; }
        }

        public override int Required
        {
            get { return Count; }
        }

        public bool Total { get; private set; }
    }
}
