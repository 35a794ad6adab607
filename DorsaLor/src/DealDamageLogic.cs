/*
 * Steers the player toward scroll-task rewards according to the state of their scroll tasks. If no
 * scroll tasks are loaded yet, it waits for the tasks-refreshed event before deciding. A completed
 * small-group task takes priority and triggers the collect-reward tutorial. Otherwise the first
 * medium-group task decides which tutorial runs: check task, collect reward, or the chest reminder
 * that completes the quest.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using FENNOVO;
using DorsaLor.Quests.Scripted;
using System.Collections.Generic;
using DorsaLor.Quests.Info.ScrollTask;

public class DealDamageLogic : QuestLogicBase
{
    //references
    public QuestScripted m_Quest;

    private ScrollTaskGroup m_GroupSmall = ScrollTaskGroup.Small;
    private ScrollTaskGroup m_GroupMedium = ScrollTaskGroup.Medium;

    /// <summary>
    /// Tracks whether TasksRefresh is attached, so Unsubscribe removes the handler only when it was
    /// added.
    /// </summary>
    private bool m_Subscribed;

    protected override void Start()
    {
        base.Start();


        List<ScrollQuestBase> tasks = GUIManager.m_MyGameManager.GetPlayerInfo().PlayerQuests.GetScrollTasks();

        // With no tasks available yet, the decision is deferred until the next refresh event.
        if (tasks == null || tasks.Count == 0)
        {
            Subscribe();
        }
        else
        {
            StartCoroutine(WorkOnLogic());
        }
    }

    private void Subscribe()
    {
        GUIEventManager.m_OnScrollTasksRefreshedClbck += TasksRefresh;
        m_Subscribed = true;
    }

    private void Unsubscribe()
    {
        if (m_Subscribed)
        {
            GUIEventManager.m_OnScrollTasksRefreshedClbck -= TasksRefresh;
            m_Subscribed = false;
        }
    }

    /// <summary>
    /// Detaches first, so one refresh runs the logic only once.
    /// </summary>
    private void TasksRefresh()
    {
        Unsubscribe();

        StartCoroutine(WorkOnLogic());
    }

    private IEnumerator WorkOnLogic()
    {
        List<ScrollQuestBase> tasks = GUIManager.m_MyGameManager.GetPlayerInfo().PlayerQuests.GetScrollTasks();

        ScrollTaskCommonInfo info = null;
        ScrollQuestBase foundTask = null;
        //finding the first completed small task
        for (int i = 0; i < tasks.Count; i++)
        {
            info = tasks[i].QuestInfo as ScrollTaskCommonInfo;
            if (info == null)
            {
                continue;
            }

            // A completed small task wins over any medium task.
            if (info.Group.Group == m_GroupSmall && tasks[i].Status == QuestStatus.Complete)
            {
                foundTask = tasks[i];
                break;
            }
        }

        if (foundTask != null)
        {
            // Re-subscribing means the next refresh, for example after the reward is collected,
            // runs this logic again.
            Subscribe();
            GUIManager.m_Instance.StartCollectTaskRewardTut(m_GroupSmall);
            yield break;
        }

        //find the first medium task
        for (int i = 0; i < tasks.Count; i++)
        {
            info = tasks[i].QuestInfo as ScrollTaskCommonInfo;
            if (info == null)
            {
                continue;
            }

            // Only the first medium-group task in list order is examined. If none exists, the
            // coroutine ends without starting any tutorial.
            if (info.Group.Group == m_GroupMedium)
            {
                foundTask = tasks[i];
                if (foundTask.Status == QuestStatus.Pending)
                {
                    GUIManager.m_Instance.StartCheckTaskTut(TaskChecked);
                }
                else if (foundTask.Status == QuestStatus.Complete)
                {
                    Subscribe();

                    GUIManager.m_Instance.StartCollectTaskRewardTut(m_GroupMedium);
                }
                else
                {
                    // Any status other than Pending or Complete leads to the chest reminder, whose
                    // callback completes the quest.
                    GUIManager.m_Instance.StartRememberAboutChestTut(QuestComplete);
                }

                yield break;
            }
        }
    }

    private void TaskChecked()
    {
        GUIManager.m_Instance.StartArenaTutorial();
    }

    private void QuestComplete()
    {
        GUIManager.m_Instance.StopTutorial();

        m_Quest.TellQuestToComplete();
        Destroy(gameObject);
    }

    /// <summary>
    /// Detaches the refresh handler so a disabled or destroyed object is not called back.
    /// </summary>
    private void OnDisable()
    {
        Unsubscribe();
    }
}
