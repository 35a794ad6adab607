/*
 * Defines the common state of a player task and a factory that builds the right task subclass from
 * its info. Each task holds its info, status, owning player, start time and a progress offset.
 * GetTask picks a subclass by TaskType, and for Get and Action tasks it then picks by the info's
 * Name or Class string. Update reads the saved state from JSON, and Serialize writes the same keys
 * back. Complete marks the task done, clears the offset and notifies the subscriber passed to the
 * constructor.
 */
using System;
using SimpleJSONExt;
using UnityEngine;
using Random = UnityEngine.Random;
using DorsaLor.Info;
using DorsaLor.Quests.Tasks;

namespace DorsaLor.Quests.PlayerTasks
{
    public class TaskBase
    {
        public delegate void TaskCompleteSubscriber(TaskBase quest);
        /// <summary>
        /// The constructor adds its subscriber with +=, so several handlers can be chained here;
        /// Complete invokes all of them with this task.
        /// </summary>
        private TaskCompleteSubscriber m_Subscribers;

        public BaseTaskInfo Info { get; private set; }
        public TaskStatus TaskStatus { get; set; }
        protected PlayerInfo PlayerInfo { get; private set; }
        /// <summary>
        /// Extra progress that TaskGet adds on top of the measured amount. Update loads it from
        /// "offset" (0 when the key is absent), and Complete resets it to 0.
        /// </summary>
        protected int Offset { get; set; }

        /// <summary>
        /// Set to the current server time at construction. Update overwrites it only when the JSON
        /// has a "t" key, and Serialize leaves "t" out while it is 0.
        /// </summary>
        public long StartedDate { get; private set; }
        public TaskBase(BaseTaskInfo info, TaskStatus status, PlayerInfo playerInfo, TaskCompleteSubscriber subscriber)
        {
            Info = info;
            PlayerInfo = playerInfo;
            TaskStatus = status;
            m_Subscribers += subscriber;
            StartedDate = ServerTime.GetServerTime();
        }

        /// <summary>
        /// The base task reports no progress; subclasses override this to measure their own goal.
        /// </summary>
        public virtual int Progress
        {
            get { return 0; }
        }

        public bool IsCompleted()
        {
            return TaskStatus == TaskStatus.Complete;
        }

        /// <summary>
        /// The status is set before the subscribers run, so a handler that calls IsCompleted on
        /// this task already sees true.
        /// </summary>
        public virtual void Complete()
        {
            TaskStatus = TaskStatus.Complete;
            Offset = 0;
            if (m_Subscribers != null)
            {
                m_Subscribers(this);
            }
        }

        public virtual bool CheckAutoComplete()
        {
            return false;
        }

        public virtual void ClearInfo()
        {
        }

        /// <summary>
        /// TaskType.None gives null. Get and Action also give null when the info is not the
        /// matching GetTaskInfo or ActionTaskInfo subtype. An unknown TaskType throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static TaskBase GetTask(BaseTaskInfo info, PlayerInfo playerInfo, TaskStatus status, TaskCompleteSubscriber subscriber)
        {
            TaskBase task = null;
            switch (info.TaskType)
            {
                case TaskType.None:
                    break;
                case TaskType.Construct:
                    task = new TaskContruct(info, status, playerInfo, subscriber);
                    break;
                case TaskType.Upgrade:
                    task = new TaskUpgrade(info, status, playerInfo, subscriber);
                    break;
                case TaskType.Get:
                    var gi = info as GetTaskInfo;
                    if (gi != null)
                    {
                        return GetGetTask(gi, playerInfo, status, subscriber);
                    }
                    break;
                case TaskType.Learn:
                    task = new TaskLearn(info, status, playerInfo, subscriber);
                    break;
                case TaskType.Action:
                {
                    var ac = info as ActionTaskInfo;
                    if (ac != null)
                    {
                        return GetActionTask(ac, playerInfo, status, subscriber);
                    }
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return task;
        }

        /// <summary>
        /// Chooses the Get task by the info's Name. A name outside the five handled here throws
        /// instead of returning null.
        /// </summary>
        private static TaskBase GetGetTask(GetTaskInfo info, PlayerInfo playerInfo, TaskStatus status, TaskCompleteSubscriber subscriber)
        {
            TaskBase task = null;
            switch (info.Name)
            {
                case "chest":
                    task = new TaskGetChests(info, status, playerInfo, subscriber);
                    break;
                case "magic":
                    task = new TaskStealMagic(info, status, playerInfo, subscriber);
                    break;
                case "flag":
                    task = new TaskGetFlags(info, status, playerInfo, subscriber);
                    break;
                case "damagedealt":
                    task = new TaskDamageDealt(info, status, playerInfo, subscriber);
                    break;
                case "kills":
                    task = new TaskGetKills(info, status, playerInfo, subscriber);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return task;
        }

        /// <summary>
        /// Info.Class holds the subclass name as a string, so only the four names matched here are
        /// accepted and any other value throws.
        /// </summary>
        private static TaskBase GetActionTask(ActionTaskInfo info, PlayerInfo playerInfo, TaskStatus status, TaskCompleteSubscriber subscriber)
        {
            TaskBase task = null;
            switch (info.Class)
            {
                case "TaskWinInArena":
                    task = new TaskWinInArena(info, status, playerInfo, subscriber);
                    break;
                case "TaskWinInPlanetAttack":
                    task = new TaskWinInPlanetAttack(info, status, playerInfo, subscriber);
                    break;
                case "TaskConfirmEmail":
                    task = new TaskConfirmEmail(info, status, playerInfo, subscriber);
                    break;
                case "TaskBindEmail":
                    task = new TaskBindEmail(info, status, playerInfo, subscriber);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return task;
        }

        public virtual void Init()
        {

        }

        /// <summary>
        /// Status is read first but assigned last, after the start time and offset are loaded.
        /// Example: {"status":1} with no "t" or "offset" keeps the constructor's start time and
        /// sets Offset to 0.
        /// </summary>
        public virtual void Update(JSONClass data)
        {
            var qs = (TaskStatus)data["status"].AsInt;
            if (data.ContainsKey("t"))
            {
                StartedDate = data["t"].AsLong;
            }
            Offset = data.ContainsKey("offset") ? data["offset"].AsInt : 0;
           
            TaskStatus = qs;
        }

        /// <summary>
        /// Writes the same keys Update reads, plus the info id. When StartedDate is 0 there is no
        /// "t", so a task rebuilt from this data keeps its own construction time.
        /// </summary>
        public virtual JSONClass Serialize()
        {
            var data = new JSONClass();
            data["status"].AsInt = (int)TaskStatus;
            data["id"].AsInt = Info.Id;
            if (StartedDate!=0)
                data["t"].AsLong = StartedDate;
            data["offset"].AsInt = Offset;
            return data;
        }
    }
}
