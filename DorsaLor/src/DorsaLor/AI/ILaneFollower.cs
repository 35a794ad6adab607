/*
 * State of something walking a lane: its lane index, a settable current point index, its MobTag
 * and a Shift vector.
 */
using UnityEngine;

namespace DorsaLor.AI
{
    public interface ILaneFollower
    {
        int CurrentPointOnLane
        {
            get;
            set;
        }

        int CurrentLaneIndex
        {
            get;
        }

        BaseObject.MobTag MobTag
        {
            get;
        }

        Vector3 Shift
        {
            get;
        }
    }
}
