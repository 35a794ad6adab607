/*
 * Runs the naming tutorial. Unless the land lord's name was already changed, the Baron speaks and
 * then the name change tutorial starts, calling back when it is done. After the name step, the
 * view switches to the planet and the world tutorial runs unless the skip-tutorial preference is
 * set. After that the tutorial stops, completion is requested and the object destroys itself.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

using DorsaLor.Info;
using DorsaLor.Quests;
using DorsaLor.Quests.Info;
using DorsaLor.Quests.Scripted;
using FENNOVO;
using DorsaLor.Scripts;

public class QuestNameLogic : QuestLogicBase
{
    public QuestScripted m_Quest;

    protected override void Start()
    {
        base.Start();
        StartCoroutine(WorkOnLogic());
    }

    /// <summary>
    /// Works like SayPhraseAndWait but shows the phrase as given, without localization, at the
    /// default character positions with a fixed 1f argument.
    /// </summary>
    IEnumerator SayBaronLocalizedPhraseAndWait(PrefabPlanetCharacters chr, string phrase, bool left = false, bool showShadow = true, bool showWindow = false)
    {
        m_GameManager.m_Paused = true;
        FENNOVO.GUIManager.m_Instance.ShowTalk(chr, left ? TutorialConsts.m_DefCharPosRight : TutorialConsts.m_DefCharPosLeft, phrase, 1f, UnpauseGame, left, showShadow, showWindow);

        while (m_GameManager.m_Paused)
        {
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
    }

    IEnumerator WorkOnLogic()
    {
        PlayerInfo landLord = m_GameManager.m_LandLord;
        if (landLord != null && landLord.WasNameChanged())
        {
            // Called directly here, so a player whose name was already changed goes straight to
            // the post-name steps.
            NameWasChanged();
        }
        else
        {
            m_GameManager.m_Paused = true;
            yield return StartCoroutine(SayPhraseAndWait(PrefabPlanetCharacters.Baron, "tut_name_1"));
            GUIManager.m_Instance.HideTalk();

            m_GameManager.m_Paused = false;
            GUIManager.m_Instance.StartNameChangeTutorial(NameWasChanged);
        }
        yield return new WaitForSeconds(0.3f);
    }

    void NameWasChanged()
    {
        GUIManager.m_Instance.StopTutorial();
        StartCoroutine(WorkOnLogicAfterTheName());
    }

    IEnumerator WorkOnLogicAfterTheName()
    {
        yield return new WaitForSeconds(0.3f);

        GUIManager.m_Instance.SwitchToPlanetViewMode();
        if (!PlayerPrefsHelper.GetSkipTutorial())
            GUIManager.m_Instance.StartWorldTutorial(CompleteTutorial);
        else
            CompleteTutorial();
    }

    void CompleteTutorial()
    {
        GUIManager.m_Instance.StopTutorial();
        m_Quest.TellQuestToComplete();
        Destroy(gameObject);
    }
}
