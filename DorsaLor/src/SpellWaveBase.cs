using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// A wave that rolls from the caster toward the cast point at c_Velocity, growing by c_Scale, and
/// acts on what it passes once every m_Period for m_Duration.
/// </summary>
public class SpellWaveBase : ActiveSpell
{
	protected float c_Velocity = 1f;

	protected float c_Scale = 1f;

	protected float m_Duration;

	protected float m_Period;

	public SpellWaveBase(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
		m_Period = GetValueForKey("period", json, baseJson).AsFloat;
		float velocity = GetValueForKey("velocity", json, baseJson).AsFloat;
		if (velocity > 0f)
		{
			c_Velocity = velocity;
		}
		float scale = GetValueForKey("radius", json, baseJson).AsFloat;
		if (scale > 0f)
		{
			c_Scale = scale;
		}
	}

	public SpellWaveBase(JSONClass json, JSONClass baseJson, GameObject prefab)
		: this(json, baseJson)
	{
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		CreateWave(creationTime, firstPoint, secondPoint);
		return true;
	}

	protected virtual void CreateWave(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
	{
	}

	public override float GetDurationForUI()
	{
		return m_Duration;
	}

	public override float GetDistanceForUI()
	{
		return c_Velocity * m_Duration;
	}
}
