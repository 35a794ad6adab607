using UnityEngine;

/// <summary>
/// In the boss sweep the middle whisker is never cast. It is cast only when the boss raises a cast
/// request with a position.
/// </summary>
public class AIBossSensors : AISensors
{
    GameAIBoss m_Boss;

    #region Public Methods

    /// <summary>
    /// Constructor
    /// </summary>
    public AIBossSensors(GameAIBase parent, int sensorNum, float sensorLength) : base(parent, sensorNum, sensorLength)
    {
        m_Boss = m_Parent as GameAIBoss;
        // If the parent is not a GameAIBoss, no request listener is added and the middle whisker
        // is never cast.
        if(m_Boss != null)
        {
            m_Boss.AddCastRequestListener(CastCentralWhisker);
        }
    }

    /// <summary>
    /// Removes the listener added in the constructor, so the boss stops calling into this sensor.
    /// </summary>
    public override void RemoveSubscriptions()
    {
        base.RemoveSubscriptions();

        if (m_Boss == null)
            return;

        m_Boss.RemoveCastRequestListener(CastCentralWhisker);

    }

    /// <summary>
    /// Project Whiskers into the environment (Emulate some type of human or any other vision)
    /// </summary>
    public override bool CastWhiskers(float deltaTime)
    {
        /// Apply Whiskers closer to mid line, to help defent object to be stuck
        PlaceBorderWhiskers();

        /// update direction of every whisker
        for (int i = 0; i < m_Whiskers.Length; i++)
        {
            if (i > 0 && i < m_Whiskers.Length - 1)
                m_Whiskers[i].origin = m_Whiskers[0].origin - m_Parent.m_Transform.right * (2 * m_WhiskerRad / (m_Whiskers.Length - 1)) * i;

            m_Whiskers[i].direction = m_Parent.m_Transform.forward;

            /// Whisker in the middle must always www detections
            if (i == m_Whiskers.Length / 2)
                continue;
            else
                CastCurrWhisker(i, deltaTime);

        }

        return false;
    }
    #endregion
}
