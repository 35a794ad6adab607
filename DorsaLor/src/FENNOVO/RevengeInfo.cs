/*
 * Shows the revenge state for one battle: a revenge button while revenge is possible, an "already
 * avenged" header once it has been taken, or nothing. Show stores the revenge and original ids and
 * makes the choice. A button press raises m_OnRevengeClickClbck with this component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace FENNOVO
{
	public class RevengeInfo : MonoBehaviour, ILocalizable
	{
        public Text m_Header;
        public GameObject m_GrHeader;
        public IcoTextButton_New m_BtnRevenge;
        private string m_RevengeId;
        private string m_OriginalId;
        public UnityAction<RevengeInfo> m_OnRevengeClickClbck;

        void Awake()
        {
            this.m_BtnRevenge.m_OnBtnClickClbck += RevengeClick;
        }

        public void Localize()
        {
            m_BtnRevenge.GiveData(GUICanvasBattleHistory.c_Avenge);
        }

        void RevengeClick(ComplexButton cbtn)
        {
            if (m_OnRevengeClickClbck != null)
            {
                m_OnRevengeClickClbck(this);
            }
        }

        public bool WasRevenged()
        {
            return !string.IsNullOrEmpty(m_RevengeId);
        }

        public bool IsRevenge()
        {
            return !string.IsNullOrEmpty(m_OriginalId);
        }

        public bool HaveTimeToRevenge(int time)
        {
            // True while the day count that GetDays gives for time is below the configured revenge
            // days. For example, with a limit of 3, 2 days passes and 3 does not.
            return CommonParameters.GetPlanetAttackInfo().GetRevengeDays()
                   > SunnyFunctions.GetDays(time);
        }

        public void Show(string revId, string origId, int timeAgo)
        {
            Hide(false);

            m_RevengeId = revId;
            m_OriginalId = origId;

            // The button is shown only when the battle is not yet avenged, is still inside the
            // time limit, and is not itself a revenge.
            var needToShow = !WasRevenged() && HaveTimeToRevenge(timeAgo) && !IsRevenge();

            if (needToShow)
            {
                m_BtnRevenge.Hide(false);
                m_GrHeader.SetActive(false);
            }
            else
            {
                m_BtnRevenge.Hide(true);
                // Only an avenged battle gets the header. An expired battle or a battle that was
                // itself a revenge shows neither the button nor the header.
                if (WasRevenged())
                {
                    m_GrHeader.SetActive(true);
                    m_Header.text = GUICanvasBattleHistory.c_AlreadyAvenged;
                }
                else
                {
                    m_GrHeader.SetActive(false);
                }
            }
        }

        public void Hide(bool hide)
        {
            gameObject.SetActive(!hide);
        }
    }
}
