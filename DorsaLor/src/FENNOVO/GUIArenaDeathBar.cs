/*
 * Keeps an arena scoreboard of fixed UI rows in step with the arena's connected players. Awake
 * builds a map from each player's info to a row and fills it from players already connected. After
 * that, add and avatar events claim the next free row or refresh an existing one, and kill events
 * update the killer's kill count. Every change ends in AssignPlaces, which numbers rows by the
 * player's position in the connected list. The local player's row, matched by character id, is
 * marked as first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
  public class GUIArenaDeathBar : MonoBehaviour
  {
    public Text m_You;
    public Text m_Time;
    public ScorePlayerInfo[] m_ScorePlayers;

    /// <summary>
    /// Row claimed by each player. Its Count is also the index of the next free entry in
    /// m_ScorePlayers, so rows are handed out in order and never released.
    /// </summary>
    Dictionary<PlayersInfo, ScorePlayerInfo> m_Players;

    void Awake()
    {
      m_Players = new Dictionary<PlayersInfo, ScorePlayerInfo>();

      m_You.text = LocalizationManager.GetLocalization("win_you");

      // Awake runs before OnEnable, so players already connected are loaded before the bar starts
      // listening for add and kill events.
      AddExistingPlayers();
    }

    /// <summary>
    /// Ignores both arguments and re-marks the local player's row as first on each player-init
    /// event; always reports true.
    /// </summary>
    bool PlayerInit(GamePlayer player, bool afterCreation)
    {
      foreach (KeyValuePair<PlayersInfo,ScorePlayerInfo> pair in m_Players)
      {
        if (string.Equals(GUIManager.m_MyGameManager.m_MyPlayer.m_CharacterId, pair.Key.m_CharId))
        {
          pair.Value.SetAsFirst();
        }
      }

      return true;
    }

    void AddExistingPlayers()
    {
      if(GUIManager.m_MyGameManager.m_ArenaManager == null)
        return;

      List<PlayersInfo> pinfo = GUIManager.m_MyGameManager.m_ArenaManager.m_ConnectedPlayers;

      if (pinfo == null)
        return;
      int counter = 0;

      for (int i = 0; i < pinfo.Count; i++)
      {
        // Players beyond the number of rows get no row, and the loop stops at the first such
        // player.
        if (i < m_ScorePlayers.Length)
        {
          m_Players.Add(pinfo[i], m_ScorePlayers[counter]);
          m_ScorePlayers[counter].Parse(pinfo[i]);

          if(GUIManager.m_MyGameManager.m_MyPlayer != null && object.Equals(pinfo[i].m_CharId, GUIManager.m_MyGameManager.m_MyPlayer.m_CharacterId))
          {
            m_ScorePlayers[counter].SetAsFirst();
          }

          counter++;
        }
        else
          break;
      }

      AssignPlaces();
    }

    void AddTeamPlayer(PlayersInfo info)
    {
      if(info == null)
        return;

      ScorePlayerInfo scp = null;

      // A known player keeps its row and only has its data refreshed.
      if(m_Players.ContainsKey(info))
        scp = m_Players[info];
      else if (m_Players.Count < m_ScorePlayers.Length)
      {
        scp = m_ScorePlayers[m_Players.Count];
        m_Players.Add(info, scp);
      }

      // All rows are taken and the player is new, so it is not shown at all.
      if(scp == null)
        return;

      if(GUIManager.m_MyGameManager.m_MyPlayer != null && object.Equals(info.m_CharId, GUIManager.m_MyGameManager.m_MyPlayer.m_CharacterId))
      {
        scp.SetAsFirst();
      }
      scp.Parse(info);
      AssignPlaces();
    }

    void AddAvatarToPlayer(PlayersInfo info)
    {
      AddTeamPlayer(info);
    }

    /// <summary>
    /// Only the killer's row changes and the victim is not used; the kill count is read from the
    /// arena's player info rather than counted here.
    /// </summary>
    void PlayerKilledPlayer(GamePlayer killer, GamePlayer victim)
    {
      if(killer == null)
        return;

      PlayersInfo kr = GUIManager.m_MyGameManager.m_ArenaManager.GetPlayerInfo(killer);

      if(kr == null)
        return;
      if (m_Players.ContainsKey(kr))
      {
        ScorePlayerInfo scp = m_Players[kr];
        scp.SetKills(kr.m_KillsCount);
        AssignPlaces();
      }
    }

    /// <summary>
    /// Place is the index in the connected list plus one, e.g. the third entry shows 3; players
    /// without a row are skipped but still use up their place number.
    /// </summary>
    void AssignPlaces()
    {
      List<PlayersInfo> pinfo = GUIManager.m_MyGameManager.m_ArenaManager.m_ConnectedPlayers;
      for (int i = 0; i < pinfo.Count; i++)
      {
        if(!m_Players.ContainsKey(pinfo[i]))
          continue;
        ScorePlayerInfo scp = m_Players[pinfo[i]];
        scp.SetPlace(i+1);
      }
    }

    public void SetTime(int time)
    {
      m_Time.text = LocalizationManager.GetTimeLocalization(time);
    }

    void OnEnable()
    {
      // Subscriptions follow the enabled state, so a disabled bar receives no events until it is
      // enabled again.
      GUIEventManager.m_OnPlayerKillPlayerClbck += PlayerKilledPlayer;
      GUIEventManager.m_OnPlayersInfoAddClbck += AddTeamPlayer;
      GUIEventManager.m_OnPlayersInfoAvatarAddClbck += AddAvatarToPlayer;
      GUIEventManager.m_OnPlayerInitClbck += PlayerInit;
    }

    void OnDisable()
    {
      GUIEventManager.m_OnPlayerKillPlayerClbck -= PlayerKilledPlayer;
      GUIEventManager.m_OnPlayersInfoAddClbck -= AddTeamPlayer;
      GUIEventManager.m_OnPlayersInfoAvatarAddClbck -= AddAvatarToPlayer;
      GUIEventManager.m_OnPlayerInitClbck -= PlayerInit;
    }
  }
}
