/*
 * Fill bar that shows an object's HP fraction and colors it with GetColor. Setup sets both right
 * away and subscribes to the HP change, tag visibility change and scene player init events. Each
 * handler ignores events for other objects. ClearForBuffer, also run from OnDestroy, removes all
 * three subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class HpLifeBar : BaseLifeBar 
    {
        [Header("HP")]
        public Image m_Fill;
        public RectTransform m_RTrsFill;
        public RectTransform m_RTrsBar;
        public HorizontalLayoutGroup m_BarLayout;

        void Awake() { }
        bool SetColor()
        {
            // Returns false when no object is bound yet; the bool return fits the scene-load
            // player-init event this method is subscribed to.
            if (BaseObject == null) return false;
            m_Fill.color = GetColor(BaseObject);

            return true;
        }

        void SetBarColor(BaseObject obj)
        {
            if (BaseObject != obj) return;

            m_Fill.color = GetColor(obj);
        }

        public override void Setup(BaseObject obj)
        {
            base.Setup(obj);
            GiveData(obj);
            m_Fill.color = GetColor(obj);

            GUIEventManager.m_OnObjHPChangeClbck += GiveData;
            GUIEventManager.m_OnObjTagVsbChangeClbck += SetBarColor;
            GUIEventManager.m_OnSceneLoadPlayerInitClbck += SetColor;
        }

        public override void GiveData(BaseObject obj)
        {
            if (BaseObject != obj) return;
            // Image.fillAmount is clamped to 0..1, so a progress of 0.25, for example, fills a
            // quarter of the bar.
            m_Fill.fillAmount = obj.GetHPProgress();
        }

        void OnDestroy()
        {
            ClearForBuffer();
        }

        public override void ClearForBuffer()
        {
            GUIEventManager.m_OnObjHPChangeClbck -= GiveData;
            GUIEventManager.m_OnObjTagVsbChangeClbck -= SetBarColor;
            GUIEventManager.m_OnSceneLoadPlayerInitClbck -= SetColor;
        }
    }
}
