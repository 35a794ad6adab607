/*
 * Base class for tasks that count an amount gained. Subclasses supply GetAmountGotten, and
 * Progress adds the base Offset to it and caps the sum at Info.Required.
 */
using System;
using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Info;
using DorsaLor.Quests.Tasks;

namespace DorsaLor.Quests.PlayerTasks
{
    public abstract class TaskGet : TaskBase
    {
        public abstract int GetAmountGotten();

        protected TaskGet(BaseTaskInfo info, TaskStatus status, PlayerInfo playerInfo, TaskCompleteSubscriber subscriber) : base(info, status, playerInfo, subscriber)
        {
        }


        public override void Update(JSONClass data)
        {
            base.Update(data);
        }

        public override int Progress
        {
            // Example: 4 gotten plus offset 2 with Required 5 gives 5.
            get { return Mathf.Min(GetAmountGotten() + Offset, Info.Required); }
        }

        public override JSONClass Serialize()
        {
            var data = base.Serialize();
            return data;
        }
    }
}
