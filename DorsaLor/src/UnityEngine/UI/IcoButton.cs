/*
 * CommonButton that adds one icon image, whose sprite SetIcon replaces directly.
 */
namespace UnityEngine.UI
{
    public class IcoButton : CommonButton
    {
        #region Vars

        public Image m_Ico;
        
        #endregion

        #region Functions
        public void SetIcon(Sprite ico)
        {
            m_Ico.sprite = ico;
        }

        #endregion
    }
}
