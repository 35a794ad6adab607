/*
 * Chains two tutorials: the check-task tutorial first, then the "let's fight" tutorial. The quest
 * completes when the second one finishes.
 */
using UnityEngine;
using UnityEngine.Events;
using FENNOVO;
using DorsaLor.Quests.Scripted;

public class CheckTaskBeforeArenaLogic : QuestLogicBase
{
    //references
    public QuestScripted m_Quest;

    protected override void Start()
    {
        base.Start();

        WorkOnLogic();
    }

    private void WorkOnLogic()
    {
        GUIManager.m_Instance.StartCheckTaskTut(TaskChecked);
    }

    /// <summary>
    /// Runs only after the check-task tutorial reports back, so the fight tutorial always follows
    /// it.
    /// </summary>
    private void TaskChecked()
    {
        GUIManager.m_Instance.StartLetsFightTut(Complete);
    }

    private void Complete()
    {
        GUIManager.m_Instance.StopTutorial();

        m_Quest.TellQuestToComplete();
        Destroy(gameObject);
    }
}
