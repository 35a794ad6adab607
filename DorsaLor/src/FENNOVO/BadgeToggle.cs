/*
 * Badge entry that forwards its Toggle's switch-on event: Awake subscribes to the toggle, and each
 * time it turns on, OnBadgeToggleChangeAction receives this component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    [RequireComponent(typeof(Toggle))]
    public class BadgeToggle : BadgeInfo
    {
        public Toggle m_Toggle;
        
        public UnityEngine.Events.UnityAction<BadgeToggle> OnBadgeToggleChangeAction;
        
        protected override void Awake()
        {
            base.Awake();
            
            // m_Toggle must be assigned in the inspector; RequireComponent only makes sure that a
            // Toggle exists on the object.
            m_Toggle.onValueChanged.AddListener(OnToggleValueChange);
        }
        
        void OnToggleValueChange(bool on)
        {
            // Turning off is ignored, so only a toggle that switches on reports.
            if (on)
            {
                OnBadgeToggleChange(this);
            }
        }
        
        public void OnBadgeToggleChange(BadgeToggle toggle)
        {
            if (OnBadgeToggleChangeAction != null)
                OnBadgeToggleChangeAction(toggle);
        }    
    }
}
