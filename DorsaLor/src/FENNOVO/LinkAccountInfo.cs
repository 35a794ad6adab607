/*
 * An AccountInfo with BindType.none that links another device rather than a social account. Its
 * network name and owner text come from localization. UpdateStatus sets its status to false.
 * Binding opens the LinkDevice window, and unbinding does nothing.
 */
using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Network.API;

namespace FENNOVO
{
    public class LinkAccountInfo : AccountInfo
    {
        string m_LinkDevice;
        string m_Text;

        public LinkAccountInfo() : base(BindType.none)
        {
            m_IsCanWorkOnAPlatform = true;
            m_IsNeedToShowStatus = false;
        }

        public override string NetworkName()
        {
            return m_LinkDevice;
        }

        public override string Owner()
        {
            return m_Text;
        }

        public override void UpdateStatus()
        {
            // The texts are rebuilt on each status update, so NetworkName and Owner return strings
            // in the current language.
            m_Status = false;
            Localize();
        }

        public override void Localize()
        {
            base.Localize();
            m_LinkDevice = LocalizationManager.GetLocalization("ma_LinkDevice");
            m_Text = LocalizationManager.GetLocalization("win_am_ch") + " " + LocalizationManager.GetLocalization("win_am_d");
        }

        protected override void BindAction()
        {
            GUIManager.m_Instance.OpenWindow(GUICanvasWindow.WindowType.LinkDevice, true);
        }

        protected override void UnBindAction() { }

        public override Sprite GetIcon()
        {
            return GUIPool.m_Instance.GetBindTypeIcons("link");
        }
    }
}
