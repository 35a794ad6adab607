/*
 * A toggle that shows an arena image and remembers the arena name it was given.
 */
using FENNOVO;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
  public class ArenaStatToggle : ComplexToggle
  {
    public Image m_Ico;
    string m_ArenaName;

    protected override void SetInfo(params object[] obj)
    {
      if (obj == null)
        return;

      // The first argument is expected to be the arena name; a non-string leaves m_ArenaName null.
      m_ArenaName = obj[0] as string;
      m_Ico.sprite = GUIPool.m_Instance.GetArenaImage(m_ArenaName, false);
    }

    public string GetArenaName()
    {
      return m_ArenaName;
    }

    public override void ClearForBuffer()
    {
      base.ClearForBuffer();
    }
  }
}
