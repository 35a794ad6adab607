/*
 * Swings the trap about its local z axis on a sine wave and damages whatever enters its area.
 * InitObject registers an area trigger that carries an ElementBase of m_Damage for the maximum
 * float duration. UpdateTrap advances m_Time and sets the angle, and a server synchronization
 * resets m_Time to zero. The editable values round-trip through scene-loader JSON.
 */
using UnityEngine;
using SimpleJSONExt;

public class RotatingTrap : DungeonTrap
{
    public int m_Damage = 0;
    public float m_RotationPeriod;
    public float m_Amplitude;
    public float m_InitialTime = 0;
    private ElementBase m_Spell;

    public override bool InitObject()
    {
        if (!base.InitObject())
            return false;


        m_Spell = new ElementBase(m_Damage, 1.0f, 0);
        m_Spell.m_Parent = this;
        m_MyGameManager.AddAreaTrigger(gameObject, 0, m_Spell, float.MaxValue, null);
        return true;
    }

    protected override void TrapWasSynchronized()
    {
        base.TrapWasSynchronized();
        m_Time = 0;
    }

    protected override void UpdateTrap(float deltaTime)
    {
        base.UpdateTrap(deltaTime);
        if (m_PauseTime > 0)
            return;

        m_Time += deltaTime;

        // The angle is amplitude times sin(2π(t + initial)/period). With amplitude 30, period 4
        // and t + initial = 1, the angle is 30 degrees.
        var newAngle = m_Amplitude * Mathf.Sin((m_Time + m_InitialTime) / m_RotationPeriod * Mathf.PI * 2);

        // Only z is replaced, so the x and y rotation are kept.
        var eulers = m_Transform.localRotation.eulerAngles;
        eulers.z = newAngle;

        m_Transform.localRotation = Quaternion.Euler(eulers);
    }

    public override JSONClass SaveToSceneLoader()
    {
        var topClass = base.SaveToSceneLoader();
        topClass["damage"].AsInt = m_Damage;
        topClass["period"].AsFloat = m_RotationPeriod;
        // The amplitude is stored under the radius key.
        topClass["radius"].AsFloat = m_Amplitude;
        topClass["time"].AsFloat = m_InitialTime;
        return topClass;
    }

    public override void LoadFromSceneLoader(JSONClass node, SceneLoader loader)
    {
        base.LoadFromSceneLoader(node, loader);

        m_Damage = node["damage"].AsInt;
        m_RotationPeriod = node["period"].AsFloat;
        m_Amplitude = node["radius"].AsFloat;
        m_InitialTime = node["time"].AsFloat;
    }
}
