/*
 * Presents an arena flag as a capture target: the capture center and position are both the flag's
 * local position, and the capture radius is fixed at 1. The flag counts as captured only in its
 * Taken state, and its team is the flag's own tag.
 */
using UnityEngine;

namespace DorsaLor.Mobs.Welrora.Strategy
{
    public class CapturingArenaFlagTarget : CapturingTarget
    {
        private ArenaFlag m_Target;
        public CapturingArenaFlagTarget(ArenaFlag target)
        {
            m_Target = target;
        }

        public object GetTarget()
        {
            return m_Target;
        }

        public Vector3 GetCapturingPointCenter()
        {
            return m_Target.GetLocalPosition();
        }

        public Vector3 GetLocalPosition()
        {
            return m_Target.GetLocalPosition();
        }

        public float GetCapturingPointRadius()
        {
            return 1f;
        }

        public bool IsCaptured()
        {
            return m_Target.m_FlagState == ArenaFlag.FlagState.Taken;
        }

        public bool IsActive()
        {
            return m_Target.IsObjectActive();
        }

        public BaseObject.MobTag GetCurrentTeam()
        {
            return m_Target.m_FlagTag;
        }
    }
}
