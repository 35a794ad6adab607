/*
 * Abstract base for pooled status-effect badges with a countdown. GiveData starts the timer on
 * real time since startup, puts the badge first or last among its siblings according to
 * IsFirstInOrder, and calls SetData. Each UpdateObject recomputes the remaining time, calls
 * UpdateData, and once the time has run out releases the object to the prefab buffer a single
 * time. Disabling clears the setup flag, so a reused instance does not expire until GiveData is
 * called again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public abstract class EffectStatusInfo : MonoBehaviour, IUpdateble
    {
        public enum EffectType
        {
            Silence,
            Immobilize,
            Stun,
            Immune
        }

        #region Properties

        public EffectType Status
        {
            get
            {
                return m_Status;
            }
        }


        public float TimeLeft
        {
            get
            {
                return m_TimeLeft;
            }
        }

        public bool IsFriendly
        {
            get
            {
                return m_IsFriendly;
            }
        }

        public bool IsLetsGo
        {
            get
            {
                return m_IsLetsGo;
            }
        }

        #endregion

        private float m_Time;
        private float m_StartTime;
        private float m_TimeLeft;

        private bool m_IsInit = true;
        private bool m_IsSetup = false;
        private bool m_IsFriendly;
        private bool m_IsLetsGo = false;

        private EffectType m_Status;

        protected EffectStatusInfo() { }

        private void OnEnable()
        {
            m_IsInit = true;
        }

        private void OnDisable()
        {
            m_IsInit = false;
            m_IsSetup = false;
        }

        public void GiveData(EffectType status, float time, bool isFriendly)
        {
            m_IsSetup = true;
            m_IsFriendly = isFriendly;
            m_Time = time;
            m_Status = status;
            m_StartTime = Time.realtimeSinceStartup;
            // Computed right after m_StartTime is set, so this is the full duration; a negative
            // duration clamps to 0.
            m_TimeLeft = Mathf.Clamp(m_Time - (Time.realtimeSinceStartup - m_StartTime), 0, float.PositiveInfinity);
            m_IsLetsGo = false;

            if (IsFirstInOrder())
                transform.SetAsFirstSibling();
            else
                transform.SetAsLastSibling();

            SetData();
        }

        #region IUpdateble implemintation

        public bool isInitialized()
        {
            return m_IsInit;
        }

        public bool isUpdateAllowed()
        {
            return m_IsInit && m_IsSetup;
        }

        public void UpdateObject(float time)
        {
            // Real time is used, so the countdown ignores Time.timeScale; e.g. a 5 s effect given
            // at 100 s shows 2 s left at 103 s and 0 from 105 s on.
            m_TimeLeft = Mathf.Clamp(m_Time - (Time.realtimeSinceStartup - m_StartTime), 0, float.PositiveInfinity);

            UpdateData();

            // UpdateData has already run with the zero value; the release happens only for an
            // enabled badge that has been set up.
            if (m_TimeLeft <= 0 && isUpdateAllowed())
            {
                LetPrefabGo();
            }
        }

        #endregion

        public void LetPrefabGo()
        {
            // Prevents the same object from being released twice, whether through expiry or
            // through Hide.
            if (m_IsLetsGo)
                return;
            m_TimeLeft = 0;
            m_IsLetsGo = true;
            PrefabsBuffer.LetPrefabGo(gameObject);
        }

        protected virtual void SetData() { }
        protected virtual void UpdateData() { }

        protected virtual bool IsFirstInOrder()
        {
            return false;
        }

        public static EffectStatusInfo GetEffectStatusInfo(EffectType name)
        {
            // Silence uses its own prefab; every other effect type uses the shared text prefab.
            return name == EffectType.Silence ? 
                   PrefabBufferAdvanced.GetInstantiatedPrefab<EffectStatusInfo>(PrfUIUnsortBuffered.SilenceEffectStatusInfo) :
                   PrefabBufferAdvanced.GetInstantiatedPrefab<EffectStatusInfo>(PrfUIUnsortBuffered.TextEffectStatusInfo);
        }

        public virtual void Hide(bool hide)
        {
            LetPrefabGo();
        }
    }
}
