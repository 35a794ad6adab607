/*
 * Shows one talent's learning status through four indicator objects and, while learning, a
 * countdown. SetInfo stores the state, the talent and the research end time, then sets each
 * indicator for that state. The update gate passes only in the Learning state. UpdateObject
 * rewrites the countdown text whenever the whole remaining time changes and is not negative.
 */
namespace UnityEngine.UI
{
    /// <summary>
    /// Button which shows learning of a talent and learn windows
    /// </summary>
    public class TalentLearningButton : CommonButton
    {
        /// <summary>
        /// NothingToLearn hides everything, HasTalentToLearn shows the new marker, Learning shows
        /// the progress group, and LearnComplete shows the highlight and tick.
        /// </summary>
        public enum LearnState
        {
            NothingToLearn,
            HasTalentToLearn,
            Learning,
            LearnComplete
        };

        public GameObject m_GrNew;
        public GameObject m_GrProgress;
        public GameObject m_Highlight;
        public GameObject m_Tick;
        public Text m_Timer;

        private LearnState m_LState;
        private TalentBase m_Talent;
        /// <summary>
        /// The time the research ends, compared against ServerTime.GetServerTime().
        /// </summary>
        private long m_ResearchDone = -1;
        private int m_CurrTime = -1;
        private int m_PrevTime = -1;

        public LearnState LState
        {
            get { return m_LState; }
            private set { m_LState = value; }
        }
        public TalentBase Talent
        {
            get { return m_Talent; }
            private set { m_Talent = value; }
        }
        public long ResearchDone
        {
            get { return m_ResearchDone; }
            private set { m_ResearchDone = value; }
        }

        public void SetInfo(LearnState state, TalentBase talent, long researchDone = 0)
        {
            m_LState = state;
            m_Talent = talent;
            m_ResearchDone = researchDone;

            switch (m_LState)
            {
                case LearnState.NothingToLearn:
                    m_GrNew.SetActive(false);
                    m_GrProgress.SetActive(false);
                    m_Highlight.SetActive(false);
                    m_Tick.SetActive(false);
                    m_Timer.text = null;
                    break;
                case LearnState.HasTalentToLearn:
                    m_GrNew.SetActive(true);
                    m_GrProgress.SetActive(false);
                    m_Highlight.SetActive(false);
                    m_Tick.SetActive(false);
                    m_Timer.text = null;
                    break;
                case LearnState.Learning:
                    m_GrNew.SetActive(false);
                    m_GrProgress.SetActive(true);
                    m_Highlight.SetActive(false);
                    m_Tick.SetActive(false);
                    m_Timer.text = null;
                    // Resetting both to -1 makes the next update redraw the countdown, even when
                    // it repeats a value shown during an earlier learning run.
                    m_CurrTime = -1;
                    m_PrevTime = -1;
                    break;
                case LearnState.LearnComplete:
                    m_GrNew.SetActive(false);
                    m_GrProgress.SetActive(false);
                    m_Highlight.SetActive(true);
                    m_Tick.SetActive(true);
                    m_Timer.text = null;
                    break;
            }
        }

        public override bool isUpdateAllowed()
        {
            // Any state other than Learning blocks updates, even when the base would allow them.
            return base.isUpdateAllowed() && m_LState == LearnState.Learning;
        }

        public override void UpdateObject(float time)
        {
            // Remaining time is the research end minus the server time, cast to int: ending at
            // 1000 with a server time of 940 gives 60.
            m_CurrTime = (int)(m_ResearchDone - ServerTime.GetServerTime());
            // Once the remaining time goes negative, the text is left at its last value.
            if (m_PrevTime != m_CurrTime && m_CurrTime >= 0)
            {
                m_PrevTime = m_CurrTime;
                m_Timer.text = LocalizationManager.GetTimeLocalization(m_PrevTime);
            }
        }
    }
}
