/*
 * Chest-collecting Get task: its target comes from "chest", 0 when missing, and its progress name
 * is "chest".
 */
using SimpleJSONExt;

namespace DorsaLor.Quests.Tasks
{
    public class GetChestsTaskInfo : GetTaskInfo
    {
        public GetChestsTaskInfo(JSONClass data) : base(data)
        {
            Amount = data.ContainsKey("chest") ? data["chest"].AsInt : 0;
            Name = "chest";
        }

        public override bool HasProgress
        {
            get { return true; }
        }
    }
}
