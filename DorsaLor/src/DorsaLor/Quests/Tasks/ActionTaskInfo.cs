/*
 * Action task that keeps the raw "class" string from its JSON beside the base fields.
 */
using SimpleJSONExt;

namespace DorsaLor.Quests.Tasks
{
    public class ActionTaskInfo : BaseTaskInfo
    {
        public ActionTaskInfo(JSONClass data) : base(data)
        {
            Class = data["class"];
        }

        public string Class { get; private set; }
    }
}
