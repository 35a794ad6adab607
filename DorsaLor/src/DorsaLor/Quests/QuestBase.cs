/*
 * Holds one player quest: its status, its start time and the task objects built from the quest's
 * task descriptions. Each task reports completion through OnTaskComplete. That method either
 * notifies subscribers of progress or finishes the quest through QuestCompleted, which notifies
 * them as well. Serialize and Update exchange the status ("qs"), start time ("t") and per-task
 * state ("tasks") with stored JSON, matching tasks by id. GiveReward marks the reward as taken and
 * credits magic and crystals to the player.
 */
using System.Collections.Generic;
using DorsaLor.Info;
using DorsaLor.Quests.Info;
using DorsaLor.Quests.PlayerTasks;
using DorsaLor.Quests.Tasks;
using SimpleJSONExt;
using UnityEngine;
using System.Linq;

namespace DorsaLor.Quests
{
    public class QuestBase
    {
        public delegate void QuestCompleteSubscriber (QuestBase quest);
        /// <summary>
        /// This is a multicast delegate holding the subscriber given to the constructor. It is
        /// invoked both when a task completes and when the quest completes.
        /// </summary>
        private QuestCompleteSubscriber m_Subscribers;

        // public properties
        public QuestStatus Status { get; protected set; }
        public QuestCommonInfo QuestInfo { get; private set; }
        public List<TaskBase> Tasks { get; private set; }
        public long StartedDate { get; private set; }
        public bool m_AutoClaim = false;
        public string m_MessagesAtTheEnd;
        public bool m_Visible = true;

        // protected properties
        protected PlayerInfo PlayerInfo { get; private set; }

        // Constructors

        public QuestBase(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber)
        {
            Tasks = new List<TaskBase>();
            QuestInfo = info;
            PlayerInfo = playerInfo;
            Status = status;

            // Every task starts as Incomplete here, whatever the quest status; saved task state
            // arrives later through Update. Tasks for which the factory returns null are dropped.
            info.Tasks.ForEach((BaseTaskInfo taskInfo) =>
            {
                var task = TaskBase.GetTask(taskInfo, playerInfo, TaskStatus.Incomplete, OnTaskComplete);

                if (task != null)
                {
                    Tasks.Add(task);
                }
            });

            m_Subscribers += subscriber;
            m_Visible = info.m_Visible;
            m_AutoClaim = info.m_AutoClaim;
        }

        // Public methods

        public virtual void Init()
        {
            Tasks.ForEach((TaskBase task) =>
            {
                task.Init();
            });
        }

        /// <summary>
        /// The call is ignored unless the quest is Incomplete, so a completed or rewarded quest
        /// does not notify again.
        /// </summary>
        protected virtual void OnTaskComplete(TaskBase task)
        {
            if (Status != QuestStatus.Incomplete)
            {
                return;
            }

            // The reporting task is excluded by Id, so its own state does not decide the outcome.
            // If any other task is unfinished, subscribers are told of the progress; otherwise the
            // quest completes. A quest with no tasks goes straight to QuestCompleted.
            if (Tasks.Count > 0 && Tasks.Any(t => t.Info.Id != task.Info.Id && !t.IsCompleted()))
            {
                if (m_Subscribers != null)
                {
                    m_Subscribers(this);
                }
            }
            else
            {
                QuestCompleted();
            }
        }

        public bool IsVisibleInTheList()
        {
            return m_Visible;
        }

        public bool IsInCompleteStatus()
        {
            return Status >= QuestStatus.Complete;
        }

        public virtual bool IsComplete()
        {
            return false;
        }

        public bool IsProgressCompleted()
        {
            for (var i = 0; i < Tasks.Count; i++)
            {
                // A task passes if it is completed or its Progress has reached Required. An empty
                // task list returns true.
                if (!Tasks[i].IsCompleted() && Tasks[i].Progress < Tasks[i].Info.Required)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsNotComplete()
        {
            return Status == QuestStatus.Incomplete;
        }

        public virtual bool CheckAutoComplete()
        {
            if (Status == QuestStatus.Incomplete)
            {
                Tasks.ForEach((TaskBase task) =>
                {
                    task.CheckAutoComplete();
                });
            }
            // This always returns false; it only lets each task run its own check while the quest
            // is Incomplete.
            return false;
        }

        public virtual List<QuestReward> GiveReward()
        {
            // The status becomes RewardTaken before any reward is applied, and this base method
            // does not store the time argument.
            RewardTaken(ServerTime.GetServerTime());

            QuestInfo.Reward.ForEach((QuestReward reward) =>
            {
                switch (reward.GetRewardType())
                {
                    case RewardType.Magic:
                        PlayerInfo.AddMagic(reward.GetValue(PlayerInfo));
                        break;
                    case RewardType.Crystals:
                        PlayerInfo.AddCrystals(reward.GetValue(PlayerInfo));
                        break;
                    // Chest rewards are not credited here. The full reward list is returned so the
                    // caller can handle the rest.
                    case RewardType.Chest:
                        break;
                }
            });
            return QuestInfo.Reward;
        }

        public virtual QuestBase Update(JSONClass data)
        {
            // The status is read first but assigned only after the tasks are updated, so task
            // updates run while the previous status is still in place.
            QuestStatus questStatus = (QuestStatus)data["qs"].AsInt;

            if (data.ContainsKey("t"))
            {
                StartedDate = data["t"].AsLong;
            }

            if (data.ContainsKey("tasks"))
            {
                var tasksData = data["tasks"].AsArray;

                for (var i = 0; i < tasksData.Count; i++)
                {
                    // Entries whose id matches no task are skipped.
                    var task = (from t in Tasks where t.Info.Id == tasksData[i]["id"].AsInt select t).FirstOrDefault();

                    if (task != null)
                    {
                        task.Update(tasksData[i].AsObject);
                    }
                }
            }

            Status = questStatus;
            return this;
        }

        public virtual void Started(long time)
        {
            StartedDate = time;
        }

        public void Completed(bool fromServer = false)
        {
            // On the server path each task is completed and this method leaves Status unchanged.
            // Locally, Status is set to Complete directly and the tasks are not touched.
            if (fromServer)
            {
                Tasks.ForEach(task =>
                {
                    task.Complete();
                });
            }
            else
            {
                Status = QuestStatus.Complete;
            }
        }

        public virtual void RewardTaken(long time)
        {
            Status = QuestStatus.RewardTaken;
        }

        public virtual void QuestCompleted()
        {
            // End messages play only when m_MessagesAtTheEnd is set and the player has a fairy.
            if (!string.IsNullOrEmpty(m_MessagesAtTheEnd))
            {
                var fairy = PlayerInfo.GetFairy();
                if (fairy != null)
                {
                    fairy.SaySequenceOfMessages(m_MessagesAtTheEnd);
                }
            }

            if (m_Subscribers != null)
            {
                m_Subscribers(this);
            }
        }

        public virtual void ClearInfo()
        {
            Tasks.ForEach(task =>
            {
                task.ClearInfo();
            });
        }

        public virtual JSONClass Serialize()
        {
            var node = new JSONClass();
            var jsonTasks = new JSONArray();
            node["id"].AsInt = QuestInfo.QuestId;
            node["t"].AsLong = StartedDate;
            node["qs"].AsInt = (int)Status;

            for (var i = 0; i < Tasks.Count; i++)
            {
                // Tasks are written in list order, but Update looks entries up by their "id"
                // field, not by position.
                jsonTasks[i] = Tasks[i].Serialize();
            }

            node["tasks"] = jsonTasks;

            return node;
        }
    }
}
