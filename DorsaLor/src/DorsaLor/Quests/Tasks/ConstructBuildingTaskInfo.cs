/*
 * Construct-building task; it carries only the fields its building base reads.
 */
using SimpleJSONExt;

namespace DorsaLor.Quests.Tasks
{
    public class ConstructBuildingTaskInfo : BuildingTaskInfo
    {
        public ConstructBuildingTaskInfo(JSONClass data) : base(data)
        {
        }
    }
}
