/*
 * Email-confirmation task whose progress is 0 or 1. The confirmed flag is set only from the
 * "confirmed" JSON key in Update and saved under that key by Serialize, on top of the base task's
 * fields.
 */
using SimpleJSONExt;
using DorsaLor.Info;
using DorsaLor.Quests.Tasks;
using UnityEngine;

namespace DorsaLor.Quests.PlayerTasks
{
    public class TaskConfirmEmail : TaskBase
    {
        /// <summary>
        /// Starts false; Update is its only source of a true value.
        /// </summary>
        private bool m_Confirmed;

        public TaskConfirmEmail(BaseTaskInfo info, TaskStatus status, PlayerInfo playerInfo, TaskCompleteSubscriber subscriber) : base(info, status, playerInfo, subscriber)
        {
            m_Confirmed = false;
        }

        public override int Progress
        {
            get
            {
                return m_Confirmed ? 1 : 0;
            }
        }

        public override void Init()
        {
            base.Init();

            if (!PlayerInfo.IsOnMyPlanet())
            {
                return;
            }

            if (m_Confirmed)
            {
                return;
            }
        }

        public override void Update(SimpleJSONExt.JSONClass data)
        {
            base.Update(data);
            // Runs after base.Update has restored status, start time and offset. A missing key
            // reads as false.
            m_Confirmed = data["confirmed"].AsBool;
        }

        public override SimpleJSONExt.JSONClass Serialize()
        {
            var data = base.Serialize();
            data["confirmed"].AsBool = m_Confirmed;
            return data;
        }
    }
}
