/*
 * A bot player that does nothing each frame while it cannot apply commands. Otherwise it advances
 * a cooldown timer that goes back to zero once it reaches m_GlobalCooldown, which is 1 second by
 * default, before the frame time is added.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.Messages;
using DorsaLor.Mobs.Welrora.Sensor;

public class GameAIBaseBot : GamePlayer  {

    protected float m_CurrentCooldown;
    public bool m_RandomMovement = true;
    protected float m_GlobalCooldown = 1.0f;

    public override void NetworkViewWasChanged()
    {
       
    }

    public override void UpdateObject(float deltaTime)
    {
        if (!CanApplyCommands())
        {
            return;
        }

        base.UpdateObject(deltaTime);

        if (m_CurrentCooldown >= m_GlobalCooldown)
        {
            m_CurrentCooldown = 0;
        }

        m_CurrentCooldown += deltaTime;
    }
}
