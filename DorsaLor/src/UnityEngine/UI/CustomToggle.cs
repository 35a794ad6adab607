/*
 * Toggle whose user clicks can be blocked. Unblocked clicks go to GUIManager.ButtonClick, which
 * reports through AllowClick whether the base click handling runs. ForceClick sets isOn directly
 * and skips both checks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CustomToggle : Toggle
    {
        private bool _BlockUserClicks;
        private PointerEventData m_EventDataForAction;
        
        public bool BlockUserClicks
        {
            get { return _BlockUserClicks; }
            set { _BlockUserClicks = value; }
        }

        public void ForceClick( bool on = true )
        {
            isOn = on;
        }

        public override void OnPointerClick( PointerEventData eventData )
        {
            if ( _BlockUserClicks )
                return;
            
            // The event is stored because the callback receives only the allowed flag.
            m_EventDataForAction = eventData;
            FENNOVO.GUIManager.m_Instance.ButtonClick( AllowClick, false );
            
        }
        private void AllowClick( bool allowed )
        {
            if ( allowed )
                base.OnPointerClick( m_EventDataForAction );
        }
    }
}
