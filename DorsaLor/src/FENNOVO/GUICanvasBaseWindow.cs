/*
 * Adds a back button, a parent window reference and an empty overridable Back hook.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUICanvasBaseWindow : GUICanvasWindow
    {
        public ComplexButton m_BtnBack;
        protected GUICanvasBaseWindow m_BaseParent;

        protected virtual void Back()
        {

        }
    }
}
