/*
 * Runs the tutorial step for the free scroll task group and a spell upgrade. Once scroll tasks are
 * available, it either leads the player to collect a completed free-group reward, arming the
 * refresh subscription again so the decision repeats, or makes sure one hard-coded Destruction
 * spell reaches level 2 before the task check and fight tutorials start. The fight tutorial's
 * callback stops the tutorial, requests quest completion and destroys this object.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

using DorsaLor.Quests;
using DorsaLor.Quests.Scripted;
using DorsaLor.Quests.Info.ScrollTask;
using FENNOVO;
using DorsaLor.Info;

public class QuestHouseLogic : QuestLogicBase
{
    public QuestScripted m_Quest;

    bool m_Subscribed = false;

    ScrollTaskGroup m_GroupFree;

    protected override void Start()
    {
        base.Start();

        List<ScrollQuestBase> scrollTasks = FENNOVO.GUIManager.m_MyGameManager.GetPlayerInfo().PlayerQuests.GetScrollTasks();
        // As in the hire-army step, an empty or missing task list puts the logic off until the
        // next tasks refresh.
        if (scrollTasks == null || scrollTasks.Count == 0)
            Subscribe();
        else
            StartCoroutine(StartLogic());
    }

    void Subscribe()
    {
        GUIEventManager.m_OnScrollTasksRefreshedClbck += TasksRefresh;
        m_Subscribed = true;
    }

    void Unsubscribe()
    {
        if (m_Subscribed)
        {
            GUIEventManager.m_OnScrollTasksRefreshedClbck -= TasksRefresh;
            m_Subscribed = false;
        }
    }

    void TasksRefresh()
    {
        Unsubscribe();
        StartCoroutine(StartLogic());
    }

    IEnumerator StartLogic()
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

            if (taskInfo.Group.Group == m_GroupFree)
            {
                if (scrollTasks[i].Status == QuestStatus.Complete)
                {
                    task = scrollTasks[i];
                    break;
                }
            }
        }
        // A completed free-group task takes precedence over everything else; the logic stops there
        // and waits for the next task refresh.
        if (task != null)
        {
            Subscribe();
            GUIManager.m_Instance.StartCollectTaskRewardTut(m_GroupFree);
            yield break;
        }

        int spellId = 78;
        int spellLevel = 2;
        HeroType character = HeroType.Destruction;

        CharacterInfo charInfo = FENNOVO.GUIManager.m_MyGameManager.m_LandLord.GetCharacter(character);
        Scroll scr = null;
        ScrollsInfo info = null;
        // Scroll lookup matches the one in QuestUpgradeSpell, but reads the land lord held by the
        // GameManager.
        if (charInfo != null)
        {
            info = charInfo.GetPublicInfo().GetScrollsInfo();
        }
        else
        {
            info = FENNOVO.GUIManager.m_MyGameManager.m_LandLord.GetScrollInfo(character);
        }
        if (info != null)
            scr = info.GetScroll(spellId.ToString());

        if ((scr != null) && (scr.GetLevel() < spellLevel))
        {
            GUIManager.m_Instance.StartUpgradeSpellTut(character, spellId, spellLevel);
            // Polls the same Scroll instance every 0.3 seconds, so the loop ends only once that
            // object's level reaches 2; if the scroll is missing or already at level 2, the
            // upgrade tutorial is skipped.
            while(scr.GetLevel() < spellLevel)
                yield return new WaitForSeconds(0.3f);
        }
        
        GUIManager.m_Instance.StartCheckTaskTut(TaskChecked);
    }

    void TaskChecked()
    {
        GUIManager.m_Instance.StartLetsFightTut(QuestComplete);
    }

    void QuestComplete()
    {
        GUIManager.m_Instance.StopTutorial();
        m_Quest.TellQuestToComplete();
        Destroy(gameObject);
    }

    /// <summary>
    /// Removing the type-level event handler here keeps task refreshes from reaching a disabled or
    /// destroyed object.
    /// </summary>
    void OnDisable()
    {
        Unsubscribe();
    }
}
