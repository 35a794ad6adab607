/*
 * Shows the arena timer, per-team score labels and two flag indicators. Flag events switch
 * indicator 1 when the flag's tag equals the local player's tag and indicator 0 otherwise: taking
 * a flag lights it, while capturing, dropping or returning it turns it off. The subscriptions last
 * from Awake to OnDestroy, so indicators follow the flags even while the bar is inactive. Point
 * lights do nothing here and are left to subclasses.
 */
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Info;

namespace FENNOVO
{
  public class GUIArenaScoreBar : MonoBehaviour
  {
    public Text m_Timer;
    public Text[] m_LblScores;
    public Image[] m_Flags;

    public GameObject[] m_GrScores;

    void Awake()
    {
      EventManager.m_PlayerCapturedTheFlag += TurnLightOff;
      EventManager.m_PlayerTookTheFlag += TurnLightOn;
      EventManager.m_PlayerDropTheFlag += TurnLightOff;
      EventManager.m_ReturnedTheFlag += TurnLightOff;
    }

    private void TurnLightOn(PlayerInfo player, ArenaFlag flag)
    {
      int index = GUIManager.m_MyGameManager.m_MyPlayer.mobTag == flag.m_FlagTag ? 1 : 0;
      SwitchLight(index, true);
    }

    private void TurnLightOff(PlayerInfo player, ArenaFlag flag)
    {
      int index = GUIManager.m_MyGameManager.m_MyPlayer.mobTag == flag.m_FlagTag ? 1 : 0;
      SwitchLight(index, false);
    }

    /// <summary>
    /// Overload for the flag event that passes only the flag and no player.
    /// </summary>
    private void TurnLightOff(ArenaFlag flag)
    {
      int index = GUIManager.m_MyGameManager.m_MyPlayer.mobTag == flag.m_FlagTag ? 1 : 0;
      SwitchLight(index, false);
    }

    private void SwitchLight(int ind, bool on)
    {
      m_Flags[ind].enabled = on;
    }

    /// <summary>
    /// No-op in this class; GUIArenaScoreBarWLights overrides it with per-point lights.
    /// </summary>
    public virtual void BurnLight(byte index, BaseObject.MobTag tag)
    {
    }

    public virtual void ResetLights()
    {
    }

    public void HideScores()
    {
      // Without any score groups there is nothing to hide.
      if (m_GrScores == null || m_GrScores.Length <= 0)
        return;

      for (int i = 0; i < m_LblScores.Length; i++)
      {
        m_GrScores[i].SetActive(false);
      }
    }

    /// <summary>
    /// Out-of-range indices are ignored, and the value replaces the label text instead of adding to
    /// it.
    /// </summary>
    public virtual void AddScore(int index, ushort value)
    {
      if (index < 0 || index >= m_LblScores.Length)
        return;
      m_LblScores[index].text = value.ToString();
    }

    public virtual void ResetScores()
    {
      for (int i = 0; i < m_LblScores.Length; i++)
      {
        m_LblScores[i].text = "0";
      }
    }

    public void SetTime(int tm)
    {
      m_Timer.text = LocalizationManager.GetTimeLocalization(tm);
    }

    void OnDestroy()
    {
      EventManager.m_PlayerCapturedTheFlag -= TurnLightOff;
      EventManager.m_PlayerTookTheFlag -= TurnLightOn;
      EventManager.m_PlayerDropTheFlag -= TurnLightOff;
      EventManager.m_ReturnedTheFlag -= TurnLightOff;
    }
  }
}
