/*
 * Counts the scrolls the player has learnt across all characters and stores that count as a
 * baseline when the task is created. The class derives from TaskBase directly, not TaskGet, and
 * neither serializes StartedAmount nor overrides progress here.
 */
using SimpleJSONExt;
using DorsaLor.Info;
using DorsaLor.Quests.Tasks;
using DorsaLor;

namespace DorsaLor.Quests.PlayerTasks
{
    public class TaskLearn : TaskBase
    {
        // Constructors

        public TaskLearn(BaseTaskInfo info, TaskStatus status, PlayerInfo playerInfo, TaskCompleteSubscriber subscriber) :
                base(info, status, playerInfo, subscriber)
        {
            StartedAmount = GetLearntAmount();
        }

        public int StartedAmount { get; protected set; }

        /// <summary>
        /// Info must be a LearnTaskInfo, because its Level is read without a null check. At level 0
        /// every scroll a character holds is counted. At any other level, only that hero type's
        /// talents for the level whose id string is a key in the scroll collection are counted. The
        /// counts are summed over all characters; for example, two characters holding 4 and 2
        /// scrolls at level 0 give 6.
        /// </summary>
        private int GetLearntAmount()
        {
            var i = Info as LearnTaskInfo;
            var level = i.Level;
            var houses = PlayerInfo.GetCharacters();
            var learnt = 0;

            foreach (var house in houses)
            {
                var scrolls = house.Value.GetPublicInfo().GetScrollsInfo().GetScrolls();

                if (level == 0)
                {
                    learnt += scrolls.Count;
                    continue;
                }

                var talents = TalentsManager.GetAllHeroTalentsByHouseLevel(house.Value.GetPublicInfo().HeroType, level);

                for (var n = 0; n < talents.Count; n++)
                {
                    if (scrolls.ContainsKey(talents[n].m_TalentIntIdStr))
                    {
                        learnt++;
                    }
                }
            }

            return learnt;
        }

        // Public methods

        public override void ClearInfo()
        {
            base.ClearInfo();
        }
    }
}
