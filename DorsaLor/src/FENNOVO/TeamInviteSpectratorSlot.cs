/*
 * A spectator slot with a count label; its button, when assigned, only raises the base selection
 * callback, and only while Intractable is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public sealed class TeamInviteSpectratorSlot : TeamInviteSlotBase
	{
	    //region INSPECTOR FIELDS

	    public Text m_Count;

        //endregion

        private void Awake()
        {
            // The button is optional here, so a slot without one never raises selection on its
            // own.
            if (m_InviteButton != null)
            {
                m_InviteButton.m_OnBtnClickClbck += OnClick;
            }
        }

        public void SetCount(int count)
        {
            m_Count.text = count.ToString();
        }

        private void OnClick(ComplexButton arg0)
        {
            if (!m_Intractable)
            {
                return;
            }
            Select();
        }   
	}
}
