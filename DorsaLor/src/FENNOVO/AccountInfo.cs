/*
 * None of the fields is written here except m_BindType and m_NetworkName. m_Status, m_Owner and
 * m_IsCanWorkOnAPlatform keep their defaults (false, empty, false) until a subclass sets them. A
 * subclass supplies UpdateStatus and the two actions that OnClick picks between.
 */
using UnityEngine;
using DorsaLor.Network.API;

namespace FENNOVO
{
    /// <summary>
    /// One row of the accounts manager: a social binding, its status and owner. A click binds an
    /// unbound account and unbinds a bound one.
    /// </summary>
    public abstract class AccountInfo
    {
        protected BindType m_BindType;
        protected bool m_IsCanWorkOnAPlatform;
        /// <summary>
        /// Starts true, so a row shows its status unless a subclass turns this off.
        /// </summary>
        protected bool m_IsNeedToShowStatus = true;
        protected bool m_Status;
        protected string m_Owner = string.Empty;
        /// <summary>
        /// Stays empty until Localize fills it from the bind type's localization, and NetworkName
        /// returns it as it is.
        /// </summary>
        protected string m_NetworkName = string.Empty;

        protected AccountInfo(BindType bindType)
        {
            m_BindType = bindType;
        }

        public bool IsCanWorkOnAPlatform
        {
            get { return m_IsCanWorkOnAPlatform; }
        }

        public bool isNeedToShowStatus
        {
            get { return m_IsNeedToShowStatus; }
        }

        public bool Status
        {
            get { return m_Status; }
        }

        public virtual string NetworkName()
        {
            return m_NetworkName;
        }

        public virtual string Owner()
        {
            // An unbound account shows no owner.
            return m_Status ? m_Owner : string.Empty;
        }

        public virtual void Localize()
        {
            m_NetworkName = LocalizationManager.GetBindTypeLocalization(m_BindType);
        }

        public virtual Sprite GetIcon()
        {
            return GUIPool.m_Instance.GetBindTypeIcons(m_BindType);
        }

        public abstract void UpdateStatus();

        /// <summary>
        /// The choice follows whatever m_Status holds at the moment of the click, so it depends on
        /// the last status the subclass recorded.
        /// </summary>
        public void OnClick()
        {
            if (m_Status)
                UnBindAction();
            else
                BindAction();
        }

        protected abstract void BindAction();

        protected abstract void UnBindAction();
    }
}
