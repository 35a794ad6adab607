/*
 * Shows one account as a selectable row. SetInfo fills in the network name, owner, icon and status
 * from an AccountInfo and keeps it. A press on the inner button raises m_OnAccountSelect with this
 * row, and OnClick passes the press on to the stored AccountInfo.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class AccountSelectButton : MonoBehaviour
    {
        public ComplexButton m_SelectButton;
        public Image m_NetworkImage;
        public Text m_NetworkName;
        public Text m_OwnerText;
        public Image m_StatusImage;

        public UnityAction<AccountSelectButton> m_OnAccountSelect;

        private AccountInfo m_AccountInfo;

        public void Awake()
        {
            m_SelectButton.m_OnBtnClickClbck += OnAccountSelect;
        }

        private void OnAccountSelect(ComplexButton complexButton)
        {
            if (m_OnAccountSelect != null)
                m_OnAccountSelect(this);
        }

        public void SetInfo(AccountInfo accountInfo)
        {
            m_AccountInfo = accountInfo;
            m_NetworkName.text = accountInfo.NetworkName();
            m_OwnerText.text = accountInfo.Owner();
            m_StatusImage.sprite = GUIPool.m_Instance.GetTickIcon(accountInfo.Status);
            m_StatusImage.gameObject.SetActive(accountInfo.isNeedToShowStatus);
            m_NetworkImage.sprite = accountInfo.GetIcon();
            // The fitter's ratio is the icon's width over its height, so a 64x32 sprite gives 2
            // and the image keeps that shape.
            m_NetworkImage.GetComponent<AspectRatioFitter>().aspectRatio = accountInfo.GetIcon().rect.size.x / accountInfo.GetIcon().rect.size.y;
        }

        public void OnClick()
        {
            // Before SetInfo has run there is no AccountInfo, so a click does nothing.
            if(m_AccountInfo != null)
                m_AccountInfo.OnClick();
        }

    }
}
