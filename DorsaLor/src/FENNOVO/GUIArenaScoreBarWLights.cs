/*
 * Adds capture-point lights to the score bar. The point at an index is reset when its owner tag is
 * None; otherwise it is captured and told whether that tag matches the local player's.
 */
using UnityEngine;

namespace FENNOVO
{
  public class GUIArenaScoreBarWLights : GUIArenaScoreBar
  {
    public ScoreBarPointInfo[] m_Points;

    public override void BurnLight(byte index, BaseObject.MobTag tag)
    {
      if(tag == BaseObject.MobTag.None)
      {
        m_Points[index].Reset();
      }
      else
      {
        m_Points[index].Capture(GUIManager.m_MyGameManager.m_MyPlayer.mobTag == tag);
      }
    }

    public override void ResetLights()
    {
      for (int i = 0, max = m_Points.Length; i < max; i++)
      {
        m_Points[i].Reset();
      }
    }
  }
}
