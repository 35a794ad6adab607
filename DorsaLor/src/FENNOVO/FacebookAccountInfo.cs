/*
 * Facebook-bound account entry. Its status reflects whether IxvotraFB reports a binding, and the
 * owner name is read only when that binding exists and the shared FB session is logged in. Binding
 * shows the FB login, and unbinding drops the fb binding.
 */
using DorsaLor.Network.API;
using DorsaLor.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class FacebookAccountInfo : AccountInfo
    { 
        public FacebookAccountInfo() : base(BindType.fb)
        {
            m_IsCanWorkOnAPlatform = true;
        }

        public override void UpdateStatus()
        {
            m_Status = IxvotraFB.IsBinded();
            if (m_Status == true && IxvotraFB.GetSharedFB().IsLoggedIn())
            {
                m_Owner = IxvotraFB.GetSharedFB().GetUserName();
            }
        }

        protected override void BindAction()
        {
            APIClient.Instance.ShowFBLogin();
        }

        protected override void UnBindAction()
        {
            APIClient.Instance.UnbindSocial(BindType.fb);
        }
    }
}
