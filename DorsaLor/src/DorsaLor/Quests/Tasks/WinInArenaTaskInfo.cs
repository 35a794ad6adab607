/*
 * Arena-win action task whose progress target is Count from "count", default 1. Flawless and
 * Deathless are true only when their key is present and exactly 1, so a value of 2 leaves them
 * false.
 */
using SimpleJSONExt;

namespace DorsaLor.Quests.Tasks
{
    public class WinInArenaTaskInfo : ActionTaskInfo
    {
        public WinInArenaTaskInfo(JSONClass data) : base(data)
        {
            Count = data.ContainsKey("count") ? data["count"].AsInt : 1;
            Flawless = data.ContainsKey("flawless") && data["flawless"].AsInt == 1;
            Deathless = data.ContainsKey("deathless") && data["deathless"].AsInt == 1;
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

        public bool Flawless { get; private set; }

        public bool Deathless { get; private set; }
    }
}
