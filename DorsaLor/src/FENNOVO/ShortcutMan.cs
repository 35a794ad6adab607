/*
 * Manages a row of bookmark toggles in a ToggleGroup. Start gives each toggle its list position,
 * subscribes ToggleSwitch, marks the manager started and raises the init callback; OpenShortcut is
 * ignored before that. ToggleSwitch keeps LastKey as the index of the last toggle reported, or -1
 * once that toggle goes off, and forwards each on or off state. Updates are allowed only while
 * started and enabled, which OnEnable and OnDisable track.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace FENNOVO
{
    public class ShortcutMan : MonoBehaviour, IUpdateble, ITutorialBlocker
    {
        public ToggleGroup m_TglGroup;
        public List<ComplexToggle> m_Shortcuts;
        public UnityAction m_OnInitClbck;
        public UnityAction<bool> m_OnShortcutSwitch;

        /// <summary>
        /// Инициалвизован ли
        /// </summary>
        bool m_Started;
        bool m_Visible;
        private int m_LastKeyOn = -1;
        bool m_Hidden = true;

        private void OnInit()
        {
            if(m_OnInitClbck != null)
            {
                m_OnInitClbck();
            }
        }

        private void OnShortcutSwitch(bool on)
        {
            if(m_OnShortcutSwitch != null)
            {
                m_OnShortcutSwitch(on);
            }
        }

        public int LastKey
        {
            get { return m_LastKeyOn; }
            set { m_LastKeyOn = value; }
        }

        private void Awake()
        {
            if(m_TglGroup == null)
            {
                // Falls back to a ToggleGroup on the same GameObject when none is assigned.
                m_TglGroup = gameObject.GetComponent<ToggleGroup>();
            }
        }

        #region MonoBehaviour

        void OnEnable()
        {
            m_Visible = true;
        }
        /// <summary>
        /// Старт
        /// </summary>
        private void Start()
        {
            for (int i = 0; i < m_Shortcuts.Count; i++)
            {
                // Each toggle gets its position in m_Shortcuts through both Init and
                // SetBookmarkIndex.
                m_Shortcuts[i].Init(i);
                m_Shortcuts[i].SetBookmarkIndex(i);
                m_Shortcuts[i].m_OnToggleSwitchClbck += ToggleSwitch;
            }
            

            m_Started = true;
            OnInit();
        }
        #endregion
        #region ILocalizable
        public virtual void Localize()
        {
            
        }
        #endregion
        #region IUpdateable
        public virtual bool isInitialized()
        {
            return m_Started;
        }

        public virtual bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible;
        }

        public virtual void UpdateObject(float time)
        {

        }
        #endregion

        public void OpenShortcut(int index)
        {
            if (!isInitialized())
                return;
            // Out-of-range indices are ignored rather than thrown.
            if (index < 0 || index >= m_Shortcuts.Count)
                return;
            m_Shortcuts[index].isOn = true;
        }

        void ToggleSwitch(ComplexToggle ctgl)
        {
            // An event from a different toggle, whether on or off, makes that toggle the LastKey;
            // the same toggle going off clears it to -1.
            if(LastKey == ctgl.Idx)
            {
                if(!ctgl.isOn)
                {
                    LastKey = -1;
                }
            }
            else
            {
                LastKey = ctgl.Idx;
            }
            OnShortcutSwitch(ctgl.isOn);
        }

        public void UnShortcut()
        {
            m_TglGroup.SetAllTogglesOff();
            // Set after SetAllTogglesOff, so LastKey ends at -1 even if that call reports toggles
            // switching off through ToggleSwitch.
            LastKey = -1;
        }

        public void SwitchShortcuts(bool off, bool force = false)
        {
            for (int i = 0; i < m_Shortcuts.Count; i++)
            {
                m_Shortcuts[i].SwitchToggle(off, force);
            }
        }

        public void Hide(bool hide)
        {
            // m_Hidden starts true, so a Hide(true) before the first Hide(false) has no effect.
            if (m_Hidden == hide)
                return;
            m_Hidden = hide;
            gameObject.SetActive(!hide);
        }

        public virtual void BlockForTutorial(bool off)
        {
            for (int i = 0; i < m_Shortcuts.Count; i++)
            {                
                m_Shortcuts[i].BlockForTutorial(off);
            }
        }

        /// <summary>
        /// Выключение
        /// </summary>
        private void OnDisable()
        {
            m_Visible = false;
        }
    }
}
