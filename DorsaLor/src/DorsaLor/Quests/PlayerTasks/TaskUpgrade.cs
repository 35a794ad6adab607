/*
 * Reports how many buildings of the required type and level the player has. The value is read live
 * from the building manager with no stored baseline, so buildings that already exist count at
 * once.
 */
using SimpleJSONExt;
using DorsaLor.Info;
using DorsaLor.Quests.Tasks;
using DorsaLor;

namespace DorsaLor.Quests.PlayerTasks
{
    public class TaskUpgrade : TaskBase
    {
        // Constructors

        public TaskUpgrade(BaseTaskInfo info, TaskStatus status, PlayerInfo playerInfo, TaskCompleteSubscriber subscriber) :
                base(info, status, playerInfo, subscriber)
        {
        }

        public override int Progress
        {
            get
            {
                var i = (Info as UpgradeBuildingTaskInfo);

                // Any other info type reports zero progress instead of failing.
                if (i == null)
                {
                    return 0;
                }

                // Hero houses are counted by level alone through GetHeroHousesCount, and other
                // buildings by type and level. Both calls receive i.Count and true, whose meaning
                // is defined by the manager.
                var result = BuildingManager.IsHeroHouse(i.BuildingType) ?
                    PlayerInfo.BuildingManager.GetHeroHousesCount(i.Level, i.Count, true) :
                    PlayerInfo.BuildingManager.GetBuildingsCount(i.BuildingType, i.Level, i.Count, true);

                // The cap is i.Count, not Info.Required.
                return result > i.Count ? i.Count : result;
            }
        }

        // Public methods

        public override void ClearInfo()
        {
            base.ClearInfo();
        }
    }
}
