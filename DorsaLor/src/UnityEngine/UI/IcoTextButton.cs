/*
 * TextButton that adds an optional icon image; SetIcon replaces its sprite and does nothing when
 * no image is assigned.
 */
namespace UnityEngine.UI
{
    public class IcoTextButton : TextButton
    {
        #region Vars

        public Image m_Ico;

        #endregion

        #region Functions

        public void SetIcon(Sprite ico)
        {
            if (m_Ico == null) { return; }
            m_Ico.sprite = ico;
        }

        #endregion
    }
}
