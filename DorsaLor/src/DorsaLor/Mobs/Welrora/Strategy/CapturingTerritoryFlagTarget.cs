/*
 * Presents a territory flag as a capture target, forwarding center, position, radius, active state
 * and current team to the flag. Captured state is judged against a threshold drawn at random on
 * every call, so two calls at the same progress may disagree.
 */
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class CapturingTerritoryFlagTarget : CapturingTarget
    {
        protected readonly TerritoryFlag m_Target;

        public CapturingTerritoryFlagTarget(TerritoryFlag target)
        {
            m_Target = target;
        }

        public object GetTarget()
        {
            return m_Target;
        }

        public Vector3 GetCapturingPointCenter()
        {
            return m_Target.GetCapturingPointCenter();
        }

        public Vector3 GetLocalPosition()
        {
            return m_Target.GetLocalPosition();
        }

        public float GetCapturingPointRadius()
        {
            return m_Target.GetCapturingPointRadius();
        }

        public bool IsCaptured()
        {
            // Random.Range with integers excludes the maximum, so with a maximum of 10 the
            // threshold is 2 to 9. A progress of 5 then reads as captured only when 2 to 5 is
            // drawn.
            int checkProgress = Random.Range(2, (int) m_Target.c_MaxCapturedValue);
            return m_Target.m_Progress >= checkProgress;
        }

        public bool IsActive()
        {
            return m_Target.IsObjectActive();
        }

        public BaseObject.MobTag GetCurrentTeam()
        {
            return m_Target.m_CurrentTeam;
        }
    }
}
