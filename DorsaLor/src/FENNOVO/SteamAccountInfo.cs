/*
 * Steam account binding flagged as unable to work on this platform: its status is always false,
 * and bind and unbind do nothing.
 */
using DorsaLor.Network.API;

namespace FENNOVO
{
    public class SteamAccountInfo : AccountInfo
    {
        public SteamAccountInfo() : base(BindType.steam)
        {
            m_IsCanWorkOnAPlatform = false;
        }

        public override void UpdateStatus()
        {
            m_Status = false;
        }

        protected override void BindAction()
        {
        }

        protected override void UnBindAction()
        {
        }
    }
}
