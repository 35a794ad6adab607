using FENNOVO;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
  /// the bookmark toggle, switching activity, should also update some counter
  /// to simplify things, I've defined a special Toggle here - expect all children to
  /// use it
  public class BookCtrToggle : Bookmark
  {
    public GameObject m_BgCounter;
    public Text m_Counter;
    /// <summary>
    /// Starting at -1 makes the first SetCounter(0), from Init, always write the text and hide the
    /// background.
    /// </summary>
    int m_Ctr = -1;

    public override void Init(int index)
    {
      base.Init(index);
      Clear();
    }

    public void SetCounter(int amount)
    {
      if (m_Ctr != amount) {
        // The background shows only for positive amounts, but the text updates for any change.
        m_BgCounter.SetActive(amount > 0);
        m_Counter.text = amount.ToString();
        m_Ctr = amount;
      }
    }

    public void Clear()
    {
      SetCounter(0);
    }
  }
}
