/*
 * Runs the planet attack tutorial, choosing the phase from the land lord's planet attack win
 * count. With no win recorded, the Captain explains the attack and the tutorial stops once the
 * player leaves the home planet. With at least one win, two closing lines play and the quest is
 * completed.
 */
using UnityEngine;
using System.Collections;
using DorsaLor.Quests.Scripted;
using FENNOVO;

public class QuestPlanetAttackLogic : QuestLogicBase
{
    public QuestScripted m_Quest;

    protected override void Start()
    {
        base.Start();
        // With no land lord, neither phase starts.
        if (m_GameManager.m_LandLord != null)
        {
            PlayerStatistics statistics = m_GameManager.m_LandLord.PlayerStatistics;
            if (statistics != null && statistics.GetPlanetAttackWin() > 0)
                StartCoroutine(StartLogicFinish());
            else
                StartCoroutine(StartLogicBegin());
        }
    }

    void QuestComplete()
    {
        m_Quest.TellQuestToComplete();
        Destroy(gameObject);
    }

    IEnumerator StartLogicBegin()
    {
        m_GameManager.m_Paused = true;
        GUIManager.m_Instance.ChangeGUIToPlanetViewMode(true);

        yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Captain, "tut_attack_1", false, true, true));
        GUIManager.m_Instance.HideTalk();

        m_GameManager.m_Paused = false;

        // WaitWhile checks IsOnMyPlanet again every frame; this phase stops the tutorial but does
        // not request quest completion.
        yield return new WaitWhile(m_GameManager.IsOnMyPlanet);
        GUIManager.m_Instance.StopTutorial();
    }

    IEnumerator StartLogicFinish()
    {
        m_GameManager.m_Paused = true;

        yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Captain, "tut_attack_2", false, true, true));
        GUIManager.m_Instance.HideTalk();

        yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Baron, "tut_attack_3", false, true, true));
        GUIManager.m_Instance.HideTalk();

        m_GameManager.m_Paused = false;
        QuestComplete();
    }
}
