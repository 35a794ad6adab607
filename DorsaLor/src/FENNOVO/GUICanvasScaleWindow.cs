/*
 * On small screens, grows a window once in Awake: the m_ScaleParent rect and the font of each
 * child Text are enlarged by c_WindowScale, which is 20%.
 */
using UnityEngine;
using UnityEngine.UI;
using DorsaLor;


namespace FENNOVO
{
    public class GUICanvasScaleWindow : GUICanvasWindow
    {
        public GameObject m_ScaleParent;

        private static float c_WindowScale = 0.2f;

        protected override void Awake()
        {
            base.Awake();

            if (GUIManager.SmallScreen)
            {
                ScaleWindow();
                ScaleFonts();
            }
        }

        private void ScaleWindow()
        {
            if (m_ScaleParent == null)
                return;

            // Sizes are truncated to whole units, e.g. 500x300 becomes 600x360; a parent without a
            // RectTransform is left as is.
            RectTransform t = m_ScaleParent.transform as RectTransform;
            if (t != null)
                t.sizeDelta = new Vector2()
                {
                    x = (int)( t.sizeDelta.x * (1 + c_WindowScale) ),
                    y = (int)( t.sizeDelta.y * (1 + c_WindowScale) )
                };
        }

        /// <summary>
        /// Fonts are truncated, e.g. 14 becomes 16; only Text components active at Awake are found
        /// by GetComponentsInChildren.
        /// </summary>
        protected virtual void ScaleFonts()
        {
            var texts = gameObject.GetComponentsInChildren<Text>();

            if (texts != null)
            {
                for (int i = 0; i < texts.Length; i++)
                    texts[i].fontSize = (int)( texts[i].fontSize * ( 1 + c_WindowScale )  );
            }
        }
    }
}
