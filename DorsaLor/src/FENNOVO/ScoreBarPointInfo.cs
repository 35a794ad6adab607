using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// One light of the score bar: neutral, or lit in our or the enemy's colour once captured.
    /// </summary>
    public class ScoreBarPointInfo : MonoBehaviour
    {
        public Image m_Light;

        public void Reset()
        {
            m_Light.color = GUIColors.NEUTRAL;
        }

        public void Capture(bool ours)
        {
            m_Light.color = ours ? GUIColors.FRIEND : GUIColors.ENEMY;
        }
    }
}
