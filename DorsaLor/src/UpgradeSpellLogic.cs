/*
 * Drives a scripted tutorial step around scroll tasks. Start runs StartLogic at once if scroll
 * tasks are loaded, or otherwise waits for the scroll-task refresh event. StartLogic first steers
 * the player to collect a completed task reward of m_GroupFree. Otherwise it makes sure a fixed
 * Destruction scroll reaches a set level, then chains the check-task and lets-fight tutorials,
 * ending in quest completion and self-destruction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorsaLor.Info;
using DorsaLor.Quests.Info.ScrollTask;
using DorsaLor.Quests.Scripted;

public class UpgradeSpellLogic : QuestLogicBase
{
    public QuestScripted m_Quest;

    /// <summary>
    /// Guards Unsubscribe so the handler is removed only once.
    /// </summary>
    private bool m_Subscribed;

    private ScrollTaskGroup m_GroupFree;

    protected override void Start()
    {
        base.Start();

        var tasks = FENNOVO.GUIManager.m_MyGameManager.GetPlayerInfo(null).PlayerQuests.GetScrollTasks();
        if (tasks == null || tasks.Count == 0)
        {
            Subscribe(); // wait on onScrollTasksRefreshed
        }
        else
        {
            StartCoroutine(StartLogic());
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
    /// Unsubscribes before starting, so one refresh starts StartLogic only once.
    /// </summary>
    private void TasksRefresh()
    {
        Unsubscribe();
        StartCoroutine(StartLogic());
    }

    private IEnumerator StartLogic()
    {
        var tasks = FENNOVO.GUIManager.m_MyGameManager.GetPlayerInfo(null).PlayerQuests.GetScrollTasks();

        ScrollTaskCommonInfo comInfo = null;
        ScrollQuestBase taskToFinish = null;
        for (int i = 0; i < tasks.Count; i++)
        {
            comInfo = tasks[i].QuestInfo as ScrollTaskCommonInfo;
            if (comInfo == null)
            {
                continue;
            }

            if (comInfo.Group.Group == m_GroupFree && tasks[i].Status == QuestStatus.Complete)
            {
                taskToFinish = tasks[i];
                break;
            }
        }

        // Resubscribes so the next scroll-task refresh reruns StartLogic after the reward
        // tutorial.
        if (taskToFinish != null)
        {
            Subscribe();
            FENNOVO.GUIManager.m_Instance.StartCollectTaskRewardTut(m_GroupFree);
            yield break;
        }

        const int mustBeScrollId = 78;
        const int mustBeLevel = 2;
        HeroType heroType = HeroType.Destruction;

        // Without that character, the scroll info is looked up on m_LandLord by hero type instead.
        var character = FENNOVO.GUIManager.m_MyGameManager.m_LandLord.GetCharacter(heroType);

        Scroll scroll = null;
        ScrollsInfo scrolls = null;
        if (character != null)
        {
            scrolls = character.GetPublicInfo().GetScrollsInfo();
        }
        else
        {
            scrolls = FENNOVO.GUIManager.m_MyGameManager.m_LandLord.GetScrollInfo(heroType);
        }

        if (scrolls != null)
        {
            scroll = scrolls.GetScroll(mustBeScrollId.ToString());
        }

        // Only a found scroll below the level triggers the upgrade tutorial, which then polls the
        // same scroll every 0.3 seconds until it reaches the level. A missing scroll goes straight
        // to the check-task tutorial.
        if (scroll != null && scroll.GetLevel() < mustBeLevel)
        {
            FENNOVO.GUIManager.m_Instance.StartUpgradeSpellTut(heroType, mustBeScrollId, mustBeLevel);

            while (scroll.GetLevel() < mustBeLevel)
            {
                yield return new WaitForSeconds(0.3f);
            }
        }

        FENNOVO.GUIManager.m_Instance.StartCheckTaskTut(TaskChecked);
    }

    private void TaskChecked()
    {
        FENNOVO.GUIManager.m_Instance.StartLetsFightTut(QuestComplete);
    }

    private void QuestComplete()
    {
        FENNOVO.GUIManager.m_Instance.StopTutorial();
        m_Quest.TellQuestToComplete();
        Destroy(gameObject);
    }

    /// <summary>
    /// Also runs when the object is destroyed, so the event no longer holds this handler.
    /// </summary>
    private void OnDisable()
    {
        Unsubscribe();
    }
}
