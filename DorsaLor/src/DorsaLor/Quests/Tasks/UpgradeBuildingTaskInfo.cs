/*
 * Upgrade-building task whose data all comes from the building base.
 */
using SimpleJSONExt;

namespace DorsaLor.Quests.Tasks
{
    public class UpgradeBuildingTaskInfo : BuildingTaskInfo
    {
        public UpgradeBuildingTaskInfo(JSONClass data) : base(data)
        {
        }
    }
}
