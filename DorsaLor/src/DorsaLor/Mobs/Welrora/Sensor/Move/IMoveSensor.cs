/*
 * Movement sensor contract: SetPreMoveTarget takes a PreMoveTarget or a plain Vector3 and returns
 * the sensor so calls chain, and MovementCompleted defaults to full false and radius 0.5.
 */
using System.Collections.Generic;
using UnityEngine;
using static DorsaLor.Mobs.Welrora.Sensor.Move.MoveSensor;
using IBot = DorsaLor.Mobs.Welrora.Sensor.IBot;

namespace DorsaLor.Mobs.Welrora.Sensor.Move
{
    public interface IMoveSensor:ISensor
    {
        Vector3 GetCurrentMoveTarget();
        IMoveSensor SetPreMoveTarget(PreMoveTarget target);
        IMoveSensor SetPreMoveTarget(Vector3 target);
        void Reset();
        bool MovementCompleted(bool full = false, float radius = 0.5f);
        bool IsWalkablePoint(Vector3 location);
        List<HexGraphPoint> GetGPoints();
    }
}
