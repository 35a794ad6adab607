/*
 * Shared capture routine used by the house, flag and train strategies. It is a small state machine
 * (None, Movement, Capturing, CapturingAndWaiting) run on each fixed step. Away from the capture
 * point the bot walks to its centre. Inside 1.3 times the capture radius it walks to a spot in a
 * ring around the centre, stands still for 1.5 s, then picks a new spot. It leaves for
 * WaitingStrategy when ShouldReset says so, when the target is not a CapturingTarget, or when
 * IsCapturedByMyTeam reports success. Subclasses override these hooks and read m_CapturingState
 * and m_FromMoving.
 */
using DorsaLor.Mobs.Welrora.Sensor.Move;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class CaptureStrategy : Strategy
    {

        #region Settings

        /// <summary>
        /// Seconds the bot stands still after reaching a ring spot before it picks the next one.
        /// </summary>
        private static readonly float CAPTURING_W8_TIME = 1.5f;

        public static string Name
        {
            get { return typeof(CaptureStrategy).Name; }
        }

        #endregion

        #region Чужое

        /// <summary>
        /// Subclasses set this back to None to force a fresh plan on the next step.
        /// </summary>
        protected CapturingState m_CapturingState;
        private float m_FromWaiting;
        /// <summary>
        /// Advanced only while in Movement and cleared each time Movement is entered. Subclasses
        /// compare it to their own timeouts.
        /// </summary>
        protected float m_FromMoving;

        protected enum CapturingState
        {
            None,
            Movement,
            Capturing,
            CapturingAndWaiting
        }

        #endregion

        public CaptureStrategy(DorsaLor.Mobs.Welrora.ArenaLogic.ArenaLogic logic) : base(logic)
        {
        }

        protected void SetState(CapturingState state)
        {
            m_CapturingState = state;
        }

        private bool NearHouse(CapturingTarget house)
        {
            // Null counts as not near. With a capture radius of 4, the bot is near within 5.2
            // units of the centre.
            return null != house && Vector3.Distance(GetBot().GetMyLocalPosition(), house.GetCapturingPointCenter()) <= house.GetCapturingPointRadius() * 1.3f;
        }

        #region Основная логика

        public override bool FixedUpdate(float delta)
        {
            if (base.FixedUpdate(delta))
            {
                return true;
            }

            if (ShouldReset())
            {
                SwitchStrategy(WaitingStrategy.Name);
                return true;
            }

            CapturingTarget captarget = GetTarget() as CapturingTarget;
            if (captarget == null)
            {
                SwitchStrategy(WaitingStrategy.Name);
                return true;
            }

            if (IsCapturedByMyTeam())
            {
                GetMoveSensor().Reset();
                SwitchStrategy(WaitingStrategy.Name);
                return true;
            }


            if (NearHouse(captarget))
            {
                // Entering the capture area from None or Movement starts Capturing.
                // FixedUpdateObject(0.0f) starts the new move without advancing time.
                if (m_CapturingState != CapturingState.Capturing && m_CapturingState != CapturingState.CapturingAndWaiting)
                {
                    SetState(CapturingState.Capturing);
                    GetMoveSensor().SetPreMoveTarget(
                        new MoveSensor.BagelTarget(
                            captarget.GetCapturingPointCenter(),
                            captarget.GetCapturingPointRadius() * .1f,
                            captarget.GetCapturingPointRadius() * .5f, true)).FixedUpdateObject(0.0f);
                }
                else
                {
                    // Cycles between walking to a ring spot (Capturing) and standing still
                    // (CapturingAndWaiting).
                    switch (m_CapturingState)
                    {
                        case CapturingState.Capturing:
                            if (!GetMoveSensor().MovementCompleted(true, 1f))
                            {
                                GetMoveSensor().FixedUpdateObject(delta);
                            }
                            else
                            {
                                // Resetting the move sensor makes the bot stop while the wait
                                // timer runs.
                                SetState(CapturingState.CapturingAndWaiting);
                                m_FromWaiting = 0f;
                                GetMoveSensor().Reset();
                            }

                            break;
                        case CapturingState.CapturingAndWaiting:
                            m_FromWaiting += delta;
                            // With 0.02 s steps, this fires after 75 steps. A new ring spot is
                            // chosen, between 0.1 and 0.5 of the capture radius from the centre.
                            if (m_FromWaiting >= CAPTURING_W8_TIME)
                            {
                                m_FromWaiting = 0f;
                                SetState(CapturingState.Capturing);
                                GetMoveSensor().SetPreMoveTarget(
                                    new MoveSensor.BagelTarget(
                                        captarget.GetCapturingPointCenter(),
                                        captarget.GetCapturingPointRadius() * .1f,
                                        captarget.GetCapturingPointRadius() * .5f, true)).FixedUpdateObject(0.0f);
                            }

                            break;
                    }
                }
            }
            else
            {
                // The first step outside the area plans a direct walk to the centre and restarts
                // the walk timer. Later steps only advance it.
                if (m_CapturingState != CapturingState.Movement)
                {
                    m_FromMoving = 0;
                    GetMoveSensor().Reset();
                    SetState(CapturingState.Movement);
                    GetMoveSensor().SetPreMoveTarget(
                        new MoveSensor.PointTarget(
                            captarget.GetCapturingPointCenter())).FixedUpdateObject(0.0f);
                }
                else
                {
                    m_FromMoving += delta;
                    GetMoveSensor().FixedUpdateObject(delta);
                }
            }

            return false;
        }

        /// <summary>
        /// By default capture is never finished, so the base routine keeps capturing until
        /// ShouldReset or a subclass says otherwise.
        /// </summary>
        protected virtual bool IsCapturedByMyTeam()
        {
            return false;
        }

        #endregion

        public override void SetTarget(object target)
        {
            base.SetTarget(target);
            // Clearing the state makes the next step plan from scratch for the new target.
            SetState(CapturingState.None);
            m_FromWaiting = 0f;

            // Tells teammates of the same mob tag which target this bot is capturing and how far
            // away it is. Throws if target is not a CapturingTarget, because the cast yields null.
            GetBot().GetMessageManager().SendMessage(
                GetBot().GetMobTag(),
                new Messages.CapturingBotMessage(Messages.BotMessage.MessageType.CapturingHouse, GetBot().GetBotId(), target,
                    Vector3.Distance(GetBot().GetMyLocalPosition(), (target as CapturingTarget).GetLocalPosition())));
        }

        public override void Resume()
        {
            base.Resume();
            // Resume discards the phase that was interrupted, so the next step plans the move
            // again.
            SetState(CapturingState.None);
            m_FromWaiting = 0f;
        }

        public override string GetName()
        {
            return Name;
        }
    }
}
