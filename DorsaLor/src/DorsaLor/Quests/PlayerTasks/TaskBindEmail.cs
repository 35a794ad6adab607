/*
 * Email-binding task whose progress is 0 or 1. The bound flag comes only from the "binded" JSON
 * key in Update and is written back under the same key by Serialize.
 */
using SimpleJSONExt;
using DorsaLor.Info;
using DorsaLor.Quests.Tasks;

namespace DorsaLor.Quests.PlayerTasks
{
    public class TaskBindEmail : TaskBase
    {
        /// <summary>
        /// Starts false in the constructor; only Update changes it.
        /// </summary>
        private bool m_Binded;

        public TaskBindEmail(BaseTaskInfo info, TaskStatus status, PlayerInfo playerInfo, TaskCompleteSubscriber subscriber) : base(info, status, playerInfo, subscriber)
        {
            m_Binded = false;
        }

        public override int Progress
        {
            get
            {
                return m_Binded ? 1 : 0;
            }
        }

        public override void Init()
        {
            base.Init();

            if (!PlayerInfo.IsOnMyPlanet())
            {
                return;
            }

            if (m_Binded)
            {
                return;
            }
        }

        public override void Update(SimpleJSONExt.JSONClass data)
        {
            base.Update(data);
            // Read after base.Update, so status, start time and offset are loaded first. A missing
            // key reads as false.
            m_Binded = data["binded"].AsBool;
        }

        public override SimpleJSONExt.JSONClass Serialize()
        {
            var data = base.Serialize();
            data["binded"].AsBool = m_Binded;
            return data;
        }
    }
}
