/*
 * Guides the player through the quest's construction tasks one at a time. WorkOnLogic finds the
 * next unfinished construct task and starts WaitTask for it. WaitTask points the camera at the
 * relevant building and runs the building tutorial until the task completes, then calls
 * WorkOnLogic again. When no unfinished task remains, WaitForQuestComplete waits for the quest
 * status, shows a closing phrase and points at the quest.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using FENNOVO;
using DorsaLor.Quests.Scripted;
using DorsaLor.Quests.Tasks;
using DorsaLor.Quests.Info.ScrollTask;
using DorsaLor.Quests.PlayerTasks;

public class Build2Logic : QuestLogicBase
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
        // The scan picks the first construct task in list order that is still unfinished.
        TaskContruct firstTask = null;

        for (int i = 0; i < m_Quest.Tasks.Count; i++)
        {
            if (m_Quest.Tasks[i].Info.TaskType == TaskType.Construct)
            {
                firstTask = m_Quest.Tasks[i] as TaskContruct;

                if (firstTask != null)
                {
                    ConstructBuildingTaskInfo taskInfo = firstTask.Info as ConstructBuildingTaskInfo;
                    // Both checks must hold. A task is skipped if it reports completed or if its
                    // progress already reaches Required.
                    if (!firstTask.IsCompleted() && taskInfo.Required > firstTask.Progress)
                    {
                        // The flag is true when the match is not at index 0. For example, with
                        // tasks [built house, pending mine], the mine is found at i=1, so the
                        // Baron's "tut_bld2" phrase plays before its tutorial.
                        StartCoroutine(WaitTask(firstTask, i!=0));
                        return;
                    }
                }
            }
        }

        //if we are here that means all tasks are completed but quest is not. just wait it for complete
        StartCoroutine(WaitForQuestComplete());
    }

    private IEnumerator WaitTask(TaskContruct task, bool nextTask)
    {
        ConstructBuildingTaskInfo taskInfo = task.Info as ConstructBuildingTaskInfo;

        if (nextTask)
        {
            yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Baron, "tut_bld2", false));
            GUIManager.m_Instance.HideTalk();
        }

        Vector3 pos = Vector3.zero;
        // MagicMine tasks focus the camera on the magic core. Every other building type focuses on
        // the main house.
        switch (taskInfo.BuildingType)
        {
            default:
                pos = GameManager.GetGameManager().m_BuildingManager.m_MainHouse.GetLocalPosition();
                break;
            case BuildingType.MagicMine:
                pos = GameManager.GetGameManager().m_BuildingManager.m_MagicCore.GetLocalPosition();
                break;
        }

        InputControllerBuildings.m_Instance.SetCameraAtPoint(pos);

        if (!task.IsCompleted())
        {
            GUIManager.m_Instance.StartBuildingTutorial(taskInfo.BuildingType);

            // Completion is polled every 0.3 seconds, not signalled by an event.
            while (!task.IsCompleted())
            {
                yield return new WaitForSeconds(0.3f);
            }

            GUIManager.m_Instance.StopTutorial();
        }

        // Re-entering WorkOnLogic moves on to the next unfinished task, or to waiting for the
        // quest once none remain.
        WorkOnLogic();
    }

    private IEnumerator WaitForQuestComplete()
    {
        // The quest may stay incomplete after all its tasks are done, so its status is polled
        // every 0.3 seconds.
        while (m_Quest.Status != QuestStatus.Complete)
        {
            yield return new WaitForSeconds(0.3f);
        }

        yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Baron, "tut_bld2_collect", false));
        GUIManager.m_Instance.HideTalk();

        // After the collect phrase, the player is pointed at this quest by its id so the reward
        // can be claimed.
        GUIManager.m_Instance.StartPointToQuestTut(m_Quest.QuestInfo.QuestId);
    }

    /// <summary>
    /// Public, so it can be invoked from outside this class. It stops any running tutorial and
    /// destroys the object without telling the quest to complete.
    /// </summary>
    public void QuestComplete()
    {
        GUIManager.m_Instance.StopTutorial();
        Destroy(gameObject);
    }
}
