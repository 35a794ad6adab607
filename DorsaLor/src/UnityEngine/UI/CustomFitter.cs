/*
 * ContentSizeFitter that also calls m_OnDimensionChangeClbck, after the base handling, each time
 * its RectTransform's size changes.
 */
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class CustomFitter : ContentSizeFitter
    {
        public UnityAction m_OnDimensionChangeClbck;

        private void OnDimensionChange()
        {
            if ( m_OnDimensionChangeClbck != null )
                m_OnDimensionChangeClbck();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            OnDimensionChange();
        }
    }
}
