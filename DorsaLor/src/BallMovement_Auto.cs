/*
 * Runs the base ball movement every Update using the network's last frame delta.
 */
using UnityEngine;

public class BallMovement_Auto : BallMovement
{

    void Update()
    {
        UpdateBallMovement(UnnyNet.m_LastDeltaTime);
    }
}
