/*
 * Shared base for tutorial step behaviours. It caches the GameManager in Start and offers a
 * coroutine that pauses the game, shows a localized character line and waits until the talk's
 * close callback unpauses the game.
 */
using UnityEngine;
using System.Collections;

public class QuestLogicBase : MonoBehaviour
{
    protected GameManager m_GameManager;

    /// <summary>
    /// Subclasses override Start and must call this first, because UnpauseGame and SayPhraseAndWait
    /// both read m_GameManager.
    /// </summary>
    protected virtual void Start()
    {
        m_GameManager = GameManager.GetGameManager();
    }

    protected void UnpauseGame()
    {
        m_GameManager.m_Paused = false;
    }

    protected IEnumerator SayPhraseAndWait(PrefabPlanetCharacters chr, string phrase, bool left = false, bool showShadow = true, bool showWindow = false)
    {
        m_GameManager.m_Paused = true;
        phrase = LocalizationManager.GetLocalization(phrase);
        // The character picks the position constants and the numeric argument passed to ShowTalk;
        // the left flag chooses between the two positions.
        if (chr == PrefabPlanetCharacters.Fairy)
        {
            FENNOVO.GUIManager.m_Instance.ShowTalk(chr, left ? TutorialConsts.m_FairyPosRight : TutorialConsts.m_FairyPosLeft, phrase, 2f, UnpauseGame, left, showShadow, showWindow);
        }
        else if (chr == PrefabPlanetCharacters.Evil)
        {
            FENNOVO.GUIManager.m_Instance.ShowTalk(chr, left ? TutorialConsts.m_DefCharPosRight : TutorialConsts.m_DefCharPosLeft, phrase, 1.3f, UnpauseGame, left, showShadow, showWindow);
        }
        else
        {
            FENNOVO.GUIManager.m_Instance.ShowTalk(chr, left ? TutorialConsts.m_DefCharPosRight : TutorialConsts.m_DefCharPosLeft, phrase, 1f, UnpauseGame, left, showShadow, showWindow);
        }

        // The wait is on the shared GameManager pause flag, so anything that clears it, not only
        // UnpauseGame, ends the wait.
        while (m_GameManager.m_Paused)
        {
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
        }
    }
}
