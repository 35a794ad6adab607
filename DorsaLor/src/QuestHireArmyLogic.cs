/*
 * Drives the tutorial around scroll task chests. Once scroll tasks are available, it leads the
 * player to collect a completed small-group reward, or else to check, collect or be reminded about
 * the first medium-group task. Each time a reward collection starts, the refresh subscription is
 * armed again, so the next task refresh reruns the decision. Only the chest reminder path stops
 * the tutorial, requests quest completion and destroys this object.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

using DorsaLor.Quests;
using DorsaLor.Quests.Scripted;
using DorsaLor.Quests.Info.ScrollTask;

using FENNOVO;

public class QuestHireArmyLogic : QuestLogicBase
{
    public QuestScripted m_Quest;

    bool m_Subscribed = false;

    ScrollTaskGroup m_GroupSmall = ScrollTaskGroup.Small;
    ScrollTaskGroup m_GroupMedium = ScrollTaskGroup.Medium;

    protected override void Start()
    {
        base.Start();

        List<ScrollQuestBase> scrollTasks = FENNOVO.GUIManager.m_MyGameManager.GetPlayerInfo().PlayerQuests.GetScrollTasks();
        // With no tasks to inspect, the logic waits for the tasks refresh event instead of running
        // now.
        if (scrollTasks == null || scrollTasks.Count == 0)
            Subscribe();
        else
            StartCoroutine(WorkOnLogic());
    }

    void Subscribe()
    {
        // The event is reached through the type, so the handler stays attached beyond this object
        // until Unsubscribe removes it; the flag keeps that removal from happening twice.
        GUIEventManager.m_OnScrollTasksRefreshedClbck += TasksRefresh;
        m_Subscribed = true;
    }

    void Unsubscribe()
    {
        if(m_Subscribed)
        {
            GUIEventManager.m_OnScrollTasksRefreshedClbck -= TasksRefresh;
            m_Subscribed = false;
        }
    }

    void TasksRefresh()
    {
        // Unsubscribing first keeps a single subscription, since WorkOnLogic may subscribe again.
        Unsubscribe();
        StartCoroutine(WorkOnLogic());
    }

    /// <summary>
    /// Has no waiting yields, so it runs to its end inside StartCoroutine. A completed small-group
    /// task takes precedence. Otherwise only the first medium-group task decides: in progress
    /// starts the check tutorial, complete starts reward collection, and any other status starts
    /// the chest reminder. With no medium-group task nothing happens.
    /// </summary>
    IEnumerator WorkOnLogic()
    {
        List<ScrollQuestBase> scrollTasks = FENNOVO.GUIManager.m_MyGameManager.GetPlayerInfo().PlayerQuests.GetScrollTasks();
        ScrollTaskCommonInfo taskInfo = null;
        ScrollQuestBase task = null;
        int i = 0;
        int cnt = scrollTasks.Count;
        for (i = 0; i < cnt; ++i)
        {
            taskInfo = scrollTasks[i].QuestInfo as ScrollTaskCommonInfo;
            if (taskInfo == null)
                continue;

            if(taskInfo.Group.Group == m_GroupSmall)
            {
                if (scrollTasks[i].Status == QuestStatus.Complete)
                {
                    task = scrollTasks[i];
                    break;
                }
            }
        }
        if (task != null)
        {
            Subscribe();
            GUIManager.m_Instance.StartCollectTaskRewardTut(m_GroupSmall);
            yield break;
        }
        for (i = 0; i < cnt; ++i)
        {
            taskInfo = scrollTasks[i].QuestInfo as ScrollTaskCommonInfo;
            if (taskInfo == null)
                continue;

            if (taskInfo.Group.Group == m_GroupMedium)
            {
                task = scrollTasks[i];
                if(task.Status == QuestStatus.InProgress)
                {
                    GUIManager.m_Instance.StartCheckTaskTut(TaskChecked);
                }
                else
                {
                    if(task.Status == QuestStatus.Complete)
                    {
                        Subscribe();
                        GUIManager.m_Instance.StartCollectTaskRewardTut(m_GroupMedium);
                    }
                    else
                        GUIManager.m_Instance.StartRememberAboutChestTut(QuestComplete);
                }
                yield break;
            }
        }
    }

    void TaskChecked()
    {
        GUIManager.m_Instance.StartArenaTutorial();
    }

    void QuestComplete()
    {
        GUIManager.m_Instance.StopTutorial();
        m_Quest.TellQuestToComplete();
        Destroy(gameObject);
    }

    void OnDisable()
    {
        Unsubscribe();
    }
}
