/*
 * Drives a character slot toggle: GiveData hands SetInfo a character, a hero type, a selected id
 * and a counter value, and the slot sets its icon, lock, counter and on state from them. A
 * countdown shows while the character has a talent being learned. PutTimer works out that state
 * from GetLearningTalents, and each UpdateObject call redraws the time through SetTime while the
 * slot is started and enabled. Once the time passes zero, SetTime calls PutTimer again, so the
 * slot moves on to the next talent or hides the timer.
 */
using System.Collections.Generic;
using DorsaLor.Info;

namespace UnityEngine.UI
{
    public class CharToggle : ComplexToggle, FENNOVO.IBufferable
    {
        public enum CharState
        {
            None,
            NoHero,
            NotLearning,
            Learnign
        }
        public Image m_HeroIcon;
        public GameObject m_Lock;
        public FENNOVO.SimpleCounter m_Counter;
        [Header("Timer cbn")]
        public GameObject m_GrTimer;
        public Image m_TimerBar;
        public Text m_TimeLeft;

        /// <summary>
        /// Last applied slot state; None means nothing has been applied, so the next PutTimer
        /// always redraws.
        /// </summary>
        CharState m_CState = CharState.None;

        [System.NonSerialized]
        public string m_CharId;
        [System.NonSerialized]
        public HeroType m_HType;
        [System.NonSerialized]
        public long m_ResearchDone;
        [System.NonSerialized]
        public int m_ResearchDuration;
        [System.NonSerialized]
        public int m_CurrTime = 0;
        [System.NonSerialized]
        public int m_PrevTime;

        protected override void SetInfo(params object[] obj)
        {
            // Expects at least four entries in this order: a CharacterInfo (anything else reads as
            // no character), a HeroType, the id to compare as a string and the counter as an int.
            // The casts on entries 1 to 3 throw if the types differ.
            if(obj == null) return;
            m_CharId = (obj[0] as DorsaLor.Info.CharacterInfo)?.GetCharacterId();
            m_HType = (HeroType)obj[1];
            string idToCompare = (string)obj[2];
            int counterValue = (int)obj[3];

            m_HeroIcon.sprite = FENNOVO.GUIPool.m_Instance.GetFHeroIconImage(m_HType);
            // PutTimer also sets the lock, but it returns early without a timer group, so the lock
            // is set here as well.
            PutLock(idToCompare);
            PutCounter(counterValue);
            PutTimer();
            CompareCharIds(idToCompare);
        }
        void PutLock(string idToCompare)
        {
            if(string.IsNullOrEmpty(m_CharId))
            {
                HideLock(false);
            }
            else
            {
                HideLock(true);
            }
        }
        void HideLock(bool hide)
        {
            if(m_Lock != null)
            {
                m_Lock.SetActive(!hide);
            }
        }
        void PutCounter(int counter)
        {
            if(m_Counter != null)
            {
                m_Counter.SetCounter(counter, 1);
            }
        }
        void CompareCharIds(string idToCompare)
        {
            // Only ever turns the toggle on; a slot whose ids differ keeps its current isOn. Two
            // null ids also compare equal, so an empty slot is switched on when the compared id is
            // null.
            if(string.Equals(m_CharId, idToCompare))
            {
                isOn = true;
            }
        }

        protected override void UpdateVisual()
        {
            switch(TglState)
            {
                case ToggleState.Normal:
                case ToggleState.BlockedForTutorial:
                break;
                case ToggleState.SwitchedOff:
                case ToggleState.SwitchedAndBlocked:
                break;
            }
        }
        protected override void UpdateValueChange()
        {
            m_HeroIcon.color = (isOn ? FENNOVO.GUIColors.DEFAULT : FENNOVO.GUIColors.HALF_DEFAULT);
            switch(TglState)
            {
                case ToggleState.Normal:
                case ToggleState.BlockedForTutorial:

                break;
                case ToggleState.SwitchedOff:
                case ToggleState.SwitchedAndBlocked:

                break;
            }
        }

        /// <summary>
        /// Works out the slot state, and reapplies lock and timer visibility only when that state,
        /// or the finish time being counted down to, differs from the last one.
        /// </summary>
        void PutTimer()
        {
            if(m_GrTimer == null) return;
            CharState newState = CharState.None;
            LearningTalent learnTal = null;
            CommonParameters.UpgradeScrollInfo upgradeScroll = null;

            if(string.IsNullOrEmpty(m_CharId))
            {
                newState = CharState.NoHero;
            }
            else
            {
                // Starts at long.MaxValue so the first learning talent of this character always
                // wins, and the strict comparison keeps the earlier entry on equal finish times.
                // Example: matching finish times 500 then 300 pick the entry with 300.
                long talDone = long.MaxValue;
                int idx = -1;
                List<LearningTalent> learnignTalents = FENNOVO.GUIManager.m_MyGameManager.m_LandLord.GetLearningTalents();
                if(learnignTalents == null)
                {
                    newState = CharState.NotLearning;
                }
                else
                {
                    for(int i = 0; i < learnignTalents.Count ; i++)
                    {
                        if(!learnignTalents[i].IsLearning() || !string.Equals(m_CharId, learnignTalents[i].GetCharId()))
                        {
                            continue;
                        }
                        if(talDone > learnignTalents[i].GetFinishTime())
                        {
                            talDone = learnignTalents[i].GetFinishTime();
                            idx = i;
                        }
                    }
                    if(idx >= 0)
                    {
                        newState = CharState.Learnign;
                        learnTal = learnignTalents[idx];
                        // The duration comes from the upgrade scroll for the next level of this
                        // talent's scroll on this character, and it is the timer bar's full
                        // length.
                        var talent = TalentsManager.GetTalentByShortId(learnTal.GetTalentId());
                        var currChar = FENNOVO.GUIManager.m_MyGameManager.m_LandLord.GetCharacter(m_CharId);
                        var scrollsInfo = currChar.GetPublicInfo().GetScrollsInfo();
                        var scroll = scrollsInfo.GetScroll(talent.m_TalentIntIdStr);
                        upgradeScroll = CommonParameters.GetScrollsInfo().GetUpgradeScrollsInfo().
                             GetScrollInfoForNextLevel(talent.m_Rarity, scroll.GetLevel());
                    }
                    else
                    {
                        newState = CharState.NotLearning;
                    }
                }
            }
            if(m_CState != newState || (newState == CharState.Learnign && m_ResearchDone != learnTal.GetFinishTime()))
            {
                m_CState = newState;
                switch(m_CState)
                {
                    case CharState.NoHero:
                        HideLock(false);
                        m_GrTimer.SetActive(false);
                        break;
                    case CharState.NotLearning:
                        HideLock(true);
                        m_GrTimer.SetActive(false);
                        break;
                    case CharState.Learnign:
                        m_ResearchDone = learnTal.GetFinishTime();
                        m_ResearchDuration = upgradeScroll.GetTime();
                        // Resets the last drawn value so SetTime redraws the text and bar at once.
                        m_PrevTime = -1;
                        HideLock(true);
                        m_GrTimer.SetActive(true);
                        SetTime();
                        break;
                }
            }
        }

        public override void UpdateObject(float time)
        {
            // Does nothing before Start has run or while the object is disabled.
            if(!isUpdateAllowed()) return;
            switch(m_CState)
            {
                case CharState.Learnign:
                    SetTime();
                break;
            }
        }
        void SetTime()
        {
            // Time left is the stored finish time minus the current server time, truncated to int.
            // Example: finish 1000, server 940 and duration 120 give 60 left and a bar fill of
            // 0.5.
            m_CurrTime = (int)(m_ResearchDone - ServerTime.GetServerTime());
            // Text and bar are rebuilt only when the whole value changes, not on every update.
            if(m_CurrTime != m_PrevTime)
            {
                m_PrevTime = m_CurrTime;
                m_TimeLeft.text = LocalizationManager.GetTimeLocalization(SunnyFunctions.ConvertTimeToLongSingleForm(m_PrevTime));
                m_TimerBar.fillAmount = Mathf.Clamp01((float)m_PrevTime / m_ResearchDuration);
            }
            // Once the finish time has passed, PutTimer re-reads the learning list to pick the
            // next talent or to hide the timer.
            if(m_CurrTime < 0)
            {
                PutTimer();
            }
        }

        public override void ClearForBuffer()
        {
            base.ClearForBuffer();
            // Base has set the state to None without triggering updates; this sets it to Normal
            // and reapplies input unless the toggle is still locked.
            BlockForTutorial(false);
            m_CState = CharState.None;
            // Together with the None state, this forces the next PutTimer to redraw whatever it
            // finds.
            m_PrevTime = -1;
        }
    }
}
