/*
 * Mail-bound account entry. Its status is whether a mail is stored through PlayerPrefsHelper, and
 * that mail is shown as the owner. Binding opens the email auth screen, and unbinding asks the API
 * client to drop the mail binding.
 */
using DorsaLor.Network.API;
using DorsaLor.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class EmailAccountInfo : AccountInfo
    {
        public EmailAccountInfo():base(BindType.mail)
        {
            m_IsCanWorkOnAPlatform = true;
        }

        public override void UpdateStatus()
        {
            m_Status = PlayerPrefsHelper.HasMail();
            if (m_Status)
                m_Owner = PlayerPrefsHelper.GetMail();
        }

        protected override void BindAction()
        {
            GUIManager.m_Instance.OpenEmailAuth();
        }

        protected override void UnBindAction()
        {
            APIClient.Instance.UnbindSocial(BindType.mail);
        }
    }
}
