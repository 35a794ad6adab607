/*
 * Shows the good-luck tutorial on start. When the tutorial calls back, the quest is told to
 * complete and this object is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;
using FENNOVO;
using DorsaLor.Quests.Scripted;

public class GoodluckLogic : QuestLogicBase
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
        GUIManager.m_Instance.StartGoodluckTut(QuestComplete);
    }

    /// <summary>
    /// The tutorial's callback is the only path to completion here.
    /// </summary>
    private void QuestComplete()
    {
        GUIManager.m_Instance.StopTutorial();

        m_Quest.TellQuestToComplete();
        Destroy(gameObject);
    }
}
