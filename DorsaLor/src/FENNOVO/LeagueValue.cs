/*
 * Steps a league and division pair, shown as a league icon and a Roman numeral. Inside a league,
 * divisions run from 3, the lowest, to 1, the highest, and Champions only uses division 1.
 * ChangeValue walks through the leagues by adding or subtracting one on the enum. The limits are
 * static and shared by all instances; SetBorders writes them before the default, Bronze division
 * 3, is applied.
 */
using UnityEngine.UI;
using UnityEngine;
using DorsaLor.League;

namespace FENNOVO
{
    public class LeagueValue : AdjustedValue
    {
        public Image m_IcoValue;
        public Text m_Value;

        League m_League;
        int m_Division;

        static League c_MinLeague;
        static int c_MinDivision;
        static League c_MaxLeague;
        static int c_MaxDivision;

        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetLocalization("win_gm_guilded_lr");
        }

        protected override void SetBorders()
        {
            c_MinLeague = League.Bronze;
            c_MaxLeague = League.Champions;
            c_MinDivision = 3;
            // Evaluates to 1, the top division number, as opposed to the bottom number 3.
            c_MaxDivision = c_MinDivision - 3 + 1;
        }

        public override void SetDefaultValue()
        {
            SetCurrentValue(c_MinLeague, c_MinDivision, true);
        }

        protected override void ChangeValue(bool down)
        {
            var division = m_Division;
            var league = m_League;
            // Down moves toward Bronze 3. Raising the division number past 3, or leaving
            // Champions, drops to the previous league at division 1. Example: a league at division
            // 3 gives 4, so the result is the previous league at division 1, while Bronze 2 gives
            // Bronze 3.
            if (down)
            {
                if (league != c_MinLeague || division != c_MinDivision)
                {
                    //change division
                    division++;
                    if (league == c_MaxLeague || division > c_MinDivision)
                    {
                        division = c_MaxDivision;
                        league--;
                    }

                    SetCurrentValue(league, division);
                }
            }
            else
            {
                if (league != c_MaxLeague || division != c_MaxDivision)
                {
                    //change division
                    division--;
                    // Going up past division 1 enters the next league at division 3, or at
                    // division 1 if that league is Champions; Bronze 1 thus becomes the next
                    // league's division 3.
                    if (division < c_MaxDivision)
                    {
                        league++;
                        if (league == c_MaxLeague)
                        {
                            division = c_MaxDivision;
                        }
                        else
                        {
                            division = c_MinDivision;
                        }
                    }

                    SetCurrentValue(league, division);
                }
            }
        }

        /// <summary>
        /// Задать заранее
        /// </summary>
        public void SetCurrentValue(League league, int division, bool force = false)
        {
            var lt_incr = false;
            // Icon and text are refreshed separately, and the button locks are recomputed once if
            // either part changed; force refreshes both.
            if (m_League != league || force)
            {
                m_League = league;
                m_IcoValue.sprite = GUIPool.m_Instance.GetLeagueIcon(m_League);
                lt_incr = true;
            }

            if (m_Division != division || force)
            {
                m_Division = division;
                m_Value.text = LocalizationManager.GetRomanNumber(division);
                lt_incr = true;
            }

            if (lt_incr)
            {
                TryToLockButtons();                
            }            
        }
        protected override bool CanGoDown()
        {
            return !(m_League == c_MinLeague && m_Division == c_MinDivision);
        }        

        protected override bool CanGoUp()
        {
            return !(m_League == c_MaxLeague && m_Division == c_MaxDivision);
        }

        /// <summary>
        /// Плучить лигу
        /// </summary>
        public League GetLeague()
        {            
            return m_League;
        }
        /// <summary>
        /// Получить дивизион
        /// </summary>
        public int GetDivision()
        {
            return m_Division;
        }
    }
}
