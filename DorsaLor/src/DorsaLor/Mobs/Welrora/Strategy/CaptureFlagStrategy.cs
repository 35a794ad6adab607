/*
 * Adds two exits to the shared capture routine when the target is a flag. If an enemy is visible
 * and the bot is more than 8 units from the flag, then at most once per 5 seconds it rolls a
 * random number against a rotating threshold and may switch to WaitingStrategy. A Movement phase
 * lasting 3 seconds or more is pushed back to None, so the base routine plans the walk again. Any
 * capture counts as done, with no team check.
 */
using System;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class CaptureFlagStrategy : CaptureStrategy
    {
        private float m_FromLastCheck;

        #region Settings

        private float MOVING_RESET_TIME = 3f;
        private static float RESET_TIME = 5f;
        private static float VISION_RADIUS_FLAG = 8f;
        /// <summary>
        /// Thresholds used in turn: the bot switches when a roll of 0..99 is at or above the
        /// threshold, so the chances to leave are 50%, 30% and 70%.
        /// </summary>
        private static readonly int[] KOEF = new[] {50, 70, 30};
        /// <summary>
        /// Static, so every flag-capturing bot advances the same index.
        /// </summary>
        private static byte m_CurrentKoefIndex = 0;

        #endregion

        public CaptureFlagStrategy(ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        public override bool FixedUpdate(float delta)
        {
            // Counted before the base call, so the timer also grows on steps where the base
            // routine has already switched strategy.
            m_FromLastCheck += delta;
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            ArenaFlag flag = GetTarget() as ArenaFlag;

            if (GetVisionSensor().HasVisibleEnemy() && ShouldChangeStrategy(flag))
            {
                SwitchStrategy(WaitingStrategy.Name);
                return true;
            }


            // m_FromMoving grows only in the base routine's Movement branch, so this timeout
            // covers a single walk toward the flag.
            if (m_CapturingState == CapturingState.Movement && m_FromMoving >= MOVING_RESET_TIME)
            {
                m_FromMoving = 0;
                GetMoveSensor().Reset();
                SetState(CapturingState.None);
            }

            return false;
        }

        protected override bool IsCapturedByMyTeam()
        {
            var capturingTarget = GetTarget() as CapturingTarget;
            if (capturingTarget.IsCaptured())
            {
                return true;
            }

            return false;
        }

        public override string GetName()
        {
            return CaptureStrategy.Name;
        }

        private bool SeeFlag(ArenaFlag flag)
        {
            if (flag == null)
            {
                return false;
            }

            return Vector3.Distance(flag.GetLocalPosition(), GetBot().GetMyLocalPosition()) <= VISION_RADIUS_FLAG;
        }

        private bool ShouldChangeStrategy(ArenaFlag flag)
        {
            // The timer is not cleared while the flag is in sight, so the roll can fire on the
            // first step after the bot moves out of the 8-unit range.
            if (m_FromLastCheck <= RESET_TIME || SeeFlag(flag))
            {
                return false;
            }

            m_FromLastCheck = 0f;
            // The index advances before it is read, so the first roll after startup uses 70 (index
            // 1), then 30, then 50 and around again.
            m_CurrentKoefIndex++;
            if (m_CurrentKoefIndex >= KOEF.Length)
            {
                m_CurrentKoefIndex = 0;
            }

            int curKoef = KOEF[m_CurrentKoefIndex];
            // Next(0, 100) returns 0..99. Against a threshold of 70, rolls of 70..99 switch, which
            // is a 30% chance.
            int chance = new System.Random().Next(0, 100);
            return chance >= curKoef;
        }
    }
}
