/*
 * A wall spell that places its trigger area after a delay. CreateWall works out a start point and
 * an orientation from the two points. It then starts a coroutine that calls Preparations right
 * away, waits m_CreationDelay seconds, asks GetPrefab for the area prefab and registers it as a
 * trigger for m_Duration. Duration can grow through AddDuration and is shown in the UI and in
 * localized text.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;
using DorsaLor.Mobs.Welrora;

public class SpellHardWall : SpellWall, IDurationSpell
{
	/// <summary>
	/// Seconds between the Preparations hook and the creation of the trigger area.
	/// </summary>
	protected float m_CreationDelay = 0.4f;

	public SpellHardWall(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
	}

	protected virtual PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefab(Vector3 start, Quaternion q)
	{
		return null;
	}

	protected virtual void Preparations(Vector3 start, Quaternion q, ushort creationTime)
	{
	}

	/// <summary>
	/// GetPrefab and Preparations are virtual hooks; as written here, GetPrefab returns null and
	/// Preparations does nothing.
	/// </summary>
	private IEnumerator CreateWallWithDelay(Vector3 start, Quaternion q, ushort creationTime)
	{
		Preparations(start, q, creationTime);
		yield return new WaitForSeconds(m_CreationDelay);
		PrefabBufferAdvanced.PrefabInfoAreaSpell pInfo = GetPrefab(start, q);
		// m_Duration is read only after the delay, so any AddDuration made while waiting already
		// applies to this wall.
		GetGameManager().PrepareTriggerAreaFullMethod(creationTime, pInfo, this, m_Duration, float.MaxValue, false, true);
	}

	/// <summary>
	/// AI casting: if the target is still, the wall runs from the target to the caster. Otherwise
	/// it runs from the target to 5 units ahead along the target's heading; a target at (0,0,0)
	/// moving along +x gives a second point of (5,0,0).
	/// </summary>
	public override void CastSpell(BaseObject target, DorsaLor.Mobs.Welrora.Sensor.Intellect intellect)
	{
		Vector3 currentVelocityVector = target.GetCurrentVelocityVector();
		if (currentVelocityVector == Vector3.zero)
		{
			m_Parent.SendSpellRequest(this, target.GetLocalPosition(), m_Parent.GetLocalPosition());
		}
		else
		{
			m_Parent.SendSpellRequest(this, target.GetLocalPosition(), target.GetLocalPosition() + target.GetCurrentVelocityVector().normalized * 5f);
		}
	}

	protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea(PrefabSpellsCommon type)
	{
		return PrefabBufferAdvanced.GetInstantiatedSpellAreaColliderAlwaysOn(type, m_Parent.GetSkinForSpells(), this);
	}

	protected override void CreateWall(ushort creationTime, Vector3 point1, Vector3 point2)
	{
		base.CreateWall(creationTime, point1, point2);
		PhysicsManager myPhysicsManager = GetPhysicsManager();
		Vector3 forward = (point2 - point1).normalized;
		Vector3 start = point1;
		// On spherical physics the start is moved onto the planet surface. With radius 100, the
		// point (0,50,0) becomes (0,100,0).
		if (myPhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Sphere)
		{
			start = start.normalized * myPhysicsManager.m_PlanetRadius;
		}
		// Up is the opposite of gravity at the adjusted start, so the wall stands upright on a
		// planet as well.
		Vector3 up = -myPhysicsManager.GetGravityForPosition(start);
		Quaternion q = new Quaternion();
		// The wall faces back along the line toward the first point, projected with the local up
		// vector.
		q.SetLookRotation(PhysicsManager.GetLookVectorProjection(-forward, up), up);
		GetScriptForCoroutines().StartCoroutine(CreateWallWithDelay(start, q, creationTime));
	}

	public void AddDuration(float duration)
	{
		m_Duration += duration;
	}

	public float GetDuration()
	{
		return m_Duration;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		return loc.Replace("[duration]", m_Duration.ToString());
	}

	public override float GetDurationForUI()
	{
		return GetDuration();
	}
}
