using FENNOVO;
using System;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    /// <summary>
    /// Stores info about one of the talent from one talent line
    /// </summary>
    public class TalButton : CommonButton
    {
        public Image m_ImgIcon;
        public Image m_Timer;
        public Text m_Time;
        public GameObject m_Up;

        [NonSerialized]
        public TalentBase m_Talent;
        [NonSerialized]
        public int m_Row;
        [NonSerialized]
        public int m_LocalIndex;

        public long m_ResearchDone;
        public int m_ResearchDuration;
        public bool m_Learnt;
        public bool m_Blocked;

        public void SetInfo(TalentBase talent, long researhDone, int row, int globalIndex, int localIndex, bool learnt, bool blocked)
        {
            m_ImgIcon.sprite = GUIPool.m_Instance.GetElemImage(talent.TalentIco);
            m_Talent = talent;
            m_Row = row;
            m_LocalIndex = localIndex;
            UpdateInfo(researhDone, learnt, blocked);
        }

        public void UpdateInfo(long researchDone, bool learnt, bool blocked)
        {
            m_Learnt = learnt;
            m_Blocked = blocked;
            // The duration is kept while research runs, and CalcTimer divides by it.
            m_ResearchDone = researchDone;
            m_ImgIcon.color = learnt && m_ResearchDone <= ServerTime.GetServerTime() ? GUIColors.DEFAULT : GUIColors.NON_INTER;//если за талант уплочено, но ещё не пройдено ожидание - светим портрет серым цветом
            m_Up.SetActive(!blocked && !learnt);//не можем попасть, но и не прокачен - кружок для апа
            // Counts down only while the research end lies ahead of server time.
            if (learnt && m_ResearchDone > ServerTime.GetServerTime())//если ещё не дождались зачисления навыка
            {
                m_Time.gameObject.SetActive(true);
                if (m_ResearchDuration < GetTimeLeft())
                    m_ResearchDuration = GetTimeLeft();
                CalcTimer();
            }
            else
            {
                m_Time.text = string.Empty;
                m_Time.gameObject.SetActive(false);
                m_Timer.fillAmount = 0;
                m_ResearchDuration = 0;
            }
        }

        public void CalcTimer()
        {
            int diff = GetTimeLeft();
            m_Time.text = LocalizationManager.GetTimeLocalization(SunnyFunctions.ConvertTimeToLongSingleForm(diff));
            // Once the end time has passed, the fill is cleared instead of going negative.
            if (diff < 0)
            {
                m_Timer.fillAmount = 0;
            }
            else
            {
                m_Timer.fillAmount = (float)diff / m_ResearchDuration;
            }
        }

        /// <summary>
        /// End time minus current server time, narrowed to int. It is negative once research is
        /// done.
        /// </summary>
        public int GetTimeLeft()
        {
            return (int)(m_ResearchDone - ServerTime.GetServerTime());
        }

        public bool ParentLearnt()
        {
            return true;
        }

        public void Print()
        {
            Debug.Log("print...");
            Debug.Log(">> talent " + m_Talent.m_TalentIntIdStr);
        }
    }
}
