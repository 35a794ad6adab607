/*
 * Magic-stealing Get task: its target comes from "magic", 0 when missing, and its progress name is
 * "magic".
 */
using SimpleJSONExt;

namespace DorsaLor.Quests.Tasks
{
    public class StealMagicTaskInfo : GetTaskInfo
    {
        public StealMagicTaskInfo(JSONClass data) : base(data)
        {
            Amount = data.ContainsKey("magic") ? data["magic"].AsInt : 0;
            Name = "magic";
        }

        public override bool HasProgress
        {
            get { return true; }
        }
    }
}
