/*
 * Flag-collecting Get task: its target comes from "flag", 0 when missing, and its progress name is
 * "flag".
 */
using SimpleJSONExt;

namespace DorsaLor.Quests.Tasks
{
    public class GetFlagsTaskInfo : GetTaskInfo
    {
        public GetFlagsTaskInfo(JSONClass data) : base(data)
        {
            Amount = data.ContainsKey("flag") ? data["flag"].AsInt : 0;
            Name = "flag";
        }

        public override bool HasProgress
        {
            get { return true; }
        }
    }
}
