/*
 * Shows a pre-arena status entry for one of two panel types. For Party it shows a sword and the
 * waiting header, and a click asks GUIManager for permission before jumping to the PreArena
 * window. For ServerReboot it shows an exclamation mark and a countdown header, and clicks are
 * ignored. Localize must run before SetInfo, because the header strings it fills are static and
 * shared by every instance.
 */
using FENNOVO;
using System;

namespace UnityEngine.UI
{
    public class PreArenaButton : ComplexButton
    {
        public Text m_Header;
        [Header("Button icon")]
        public Image m_IcoBack;
        public GameObject m_Sword;
        public GameObject m_ExcMark;

        private PnlPartyIsReady.PanelType m_PType;

        private static string c_Waiting;
        private static string c_Reload;

        private int m_SecondTillReboot;
        private int m_PrevTime = -1;
        private int m_IniTime = -1;

        public override void Localize()
        {
            c_Waiting = LocalizationManager.GetLocalization("win_pa_wp");
            c_Reload = LocalizationManager.GetLocalization("win_pa_ir");
        }

        protected override void SetInfo(params object[] obj)
        {
            // Expects exactly two values: the panel type and an int count of seconds until reboot.
            if (obj == null || obj.Length != 2)
            {
                return;
            }
            m_PType = (PnlPartyIsReady.PanelType)obj[0];

            SetIcons();
            SetupTime((int)obj[1]);
        }

        private void SetupTime(int seconds)
        {
            if (m_PType == PnlPartyIsReady.PanelType.ServerReboot)
            {
                // Rounding the start up to a whole second makes elapsed time change on
                // whole-second borders. Started at 100.3, the start is 101, so elapsed is 0 up to
                // 101 and then 1 until 102.
                m_IniTime = Mathf.CeilToInt(Time.realtimeSinceStartup);
                m_SecondTillReboot = seconds;
                UpdateTime();
            }
        }

        private void SetIcons()
        {
            switch (m_PType)
            {
                case PnlPartyIsReady.PanelType.Party:
                    m_Sword.SetActive(true);
                    m_ExcMark.SetActive(false);
                    m_IcoBack.sprite = GUIPool.m_Instance.m_IcoCircleGreen;
                    m_Header.text = c_Waiting;
                    break;
                case PnlPartyIsReady.PanelType.ServerReboot:
                    m_Sword.SetActive(false);
                    m_ExcMark.SetActive(true);
                    m_IcoBack.sprite = GUIPool.m_Instance.m_IcoCircleOrange;
                    break;
            }
        }

        public override void UpdateObject(float time)
        {
            if (!isUpdateAllowed())
            {
                return;
            }
            UpdateRebootTimer();
        }

        private void UpdateRebootTimer()
        {
            // Redraws only when the rounded elapsed second differs from the one last shown.
            if(isOnReboot() && m_PrevTime != Mathf.CeilToInt(Time.realtimeSinceStartup - m_IniTime))
            {
                UpdateTime();
            }
        }

        private void UpdateTime()
        {
            m_PrevTime = Mathf.CeilToInt(Time.realtimeSinceStartup - m_IniTime);
            // With 60 seconds and 1 elapsed, '[time]' is replaced by the localized 59.
            m_Header.text = c_Reload.Replace("[time]", LocalizationManager.GetTimeLocalization(m_SecondTillReboot - m_PrevTime));
        }

        private bool isOnReboot()
        {
            return m_PType == PnlPartyIsReady.PanelType.ServerReboot;
        }
        protected override void DoLogicAfterClick()
        {
            if (isOnReboot())
            {
                return;
            }
            // The jump happens only if the callback receives true.
            GUIManager.m_Instance.ButtonClick(delegate(bool allow) {
                if (allow)
                {
                    GUIManager.m_Instance.JumpToPreArenaFromAnyWhere(GUICanvasWindow.WindowType.PreArena);
                }
            }, true);
        }
    }
}
