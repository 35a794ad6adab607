/*
 * Building task whose progress is the player's current count of buildings of the required type and
 * level, capped at the required count.
 */
using DorsaLor.Quests.Tasks;
using DorsaLor.Info;

namespace DorsaLor.Quests.PlayerTasks
{
    public class TaskContruct : TaskBase
    {
        public TaskContruct(BaseTaskInfo info, TaskStatus status, PlayerInfo playerInfo, TaskCompleteSubscriber subscriber) : base(info, status, playerInfo, subscriber)
        {
        }

        /// <summary>
        /// Returns 0 when Info is not a ConstructBuildingTaskInfo. Hero houses are counted with
        /// their own manager method, and other types are counted by building type. Example: Count 3
        /// with 5 matching buildings gives 3.
        /// </summary>
        public override int Progress
        {
            get
            {
                var taskInfo = Info as ConstructBuildingTaskInfo;
                if (taskInfo == null) return 0;

                var count = BuildingManager.IsHeroHouse(taskInfo.BuildingType) 
                    ? PlayerInfo.BuildingManager.GetHeroHousesCount(taskInfo.Level, taskInfo.Count,true) 
                    : PlayerInfo.BuildingManager.GetBuildingsCount(taskInfo.BuildingType, taskInfo.Level, taskInfo.Count,true);

                if (count > taskInfo.Count) return taskInfo.Count;
                return count;
            }
        }

        public override void ClearInfo()
        {
            base.ClearInfo();
        }
    }
}
