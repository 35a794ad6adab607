/*
 * An AccountInfo for BindType.gpg that takes its bound state from GameCenter and the owner name
 * from the GameCenter login, and passes bind and unbind requests to APIClient.
 */
using UnityEngine;
using DorsaLor.GameCenter;
using DorsaLor.Network.API;

namespace FENNOVO
{
    public class GameCenterAccountInfo : AccountInfo
    {
        public GameCenterAccountInfo() : base(BindType.gpg)
        {
            m_IsCanWorkOnAPlatform = true;
        }

        public override void UpdateStatus()
        {
            m_Status = GameCenter.IsBinded();
            // m_Owner keeps its previous value unless the account is both bound and logged in.
            if (m_Status && GameCenter.Instance.IsLoggedIn())
            {
                m_Owner = GameCenter.Instance.GetLogin();
            }
        }

        protected override void BindAction()
        {
            APIClient.Instance.ShowGameCenter();
        }

        protected override void UnBindAction()
        {
            APIClient.Instance.UnbindSocial(m_BindType);
        }
    }
}
