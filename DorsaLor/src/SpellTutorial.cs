/*
 * Reacts to one player's use of one spell during a tutorial. PrepareTutorial stores the spell and
 * player and subscribes to the spell-used and game-type events. Each time that pair matches, the
 * fairy says a random line. The component destroys itself when the game type becomes Hostile or
 * Dungeon, and OnDestroy unsubscribes and clears the static m_Instance.
 */
using System;
using UnityEngine;

public class SpellTutorial : MonoBehaviour {

    public static SpellTutorial m_Instance = null;

    private ElementBase m_Spell = null;
    private GamePlayer m_Player = null;

    public SpellTutorial()
    {
    }

    BaseObject CreateDummy(GamePlayer player)
    {
        return null;
    }

    public void PrepareTutorial(ElementBase spell, GamePlayer player, bool newAbility)
    {
        // The introductory fairy line plays only for a newly gained ability.
        if (newAbility)
        {
            MobFairy fairy = GameManager.GetGameManager().m_Fairy;
            if (fairy != null)
            {
                fairy.FairySaid("tu_20", 3);
            }
        }

        m_Spell = spell;
        m_Player = player;
        EventManager.m_PlayerUsedSpell += SpellWasUsed;

        GUIEventManager.m_OnGameTypeChangeClbck += GameTypeChange;
    }

    void SpellWasUsed(GamePlayer player, ElementBase spell)
    {
        // Other players or other spells raised through the shared event are ignored.
        if (m_Player == player && m_Spell == spell)
        {
            MobFairy fairy = GameManager.GetGameManager().m_Fairy;
            if (fairy != null)
            {
                // Random.Range with int bounds excludes the maximum, so this picks one of the
                // suffixes 1, 2 or 3.
                fairy.FairySaid("tu_s_" + UnityEngine.Random.Range(1, 4), 3);
            }
        }
    }


    void StopTutorial()
    {
        Destroy(gameObject);
    }

    
    void GameTypeChange()
    {
        GameManager.GameType gameType = GameManager.GetGameManager().m_GameType;

        if (gameType == GameManager.GameType.Hostile || gameType == GameManager.GameType.Dungeon)
        {
            StopTutorial();
        }
    }

    void Awake()
    {
        m_Instance = this;
    }

    void OnDestroy()
    {
        m_Instance = null;
        EventManager.m_PlayerUsedSpell -= SpellWasUsed;

        GUIEventManager.m_OnGameTypeChangeClbck -= GameTypeChange;
    }
}
