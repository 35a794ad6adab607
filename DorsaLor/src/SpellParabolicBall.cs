/*
 * Launches a shell along a parabola from the caster toward a target point and resolves the hit
 * area where it lands. CreateSpellFromServer first asks the base. When the base returns false, it
 * records whether the caster is a friend of the local player, shows friends a warning at the
 * target and plays a cast effect if the caster is visible. When the base returns true, the start
 * point is shifted and CreateShell spawns a mover whose explosion callback casts the area and
 * places an explosion effect. Subclasses supply the prefabs and the offsets.
 */
using UnityEngine;
using System.Collections;

public class SpellParabolicBall : SpellArea
{
	protected float m_AttackTime;
	private float m_EffectTime;

	private bool	m_Friend;

	private const float m_GravityScale = 5.0f;

	public SpellParabolicBall(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
	{
		c_SpellExecutionDelay = GetValueForKey("delay", json, baseJson).AsFloat;

		// Flight time handed to the mover. Added to the delay, it is also how long the friendly
		// warning lasts.
		m_AttackTime = GetValueForKey("time", json, baseJson).AsFloat;
		// The warning for non-friends starts m_AttackTime - m_EffectTime seconds after the shell
		// is created and lasts m_EffectTime. For example, time 2 and effectTime 0.5 start it after
		// 1.5 s, and it ends 2 s after creation.
		m_EffectTime = GetValueForKey("effectTime", json, baseJson).AsFloat;
	}

	/// <summary>
	/// Passed unchanged to CastSpellAreaAtPoint when the shell explodes.
	/// </summary>
	private int m_SpellCastAreaFlag = 2;

	public void SetSpellCastAreaFlag(int flag)
	{
		m_SpellCastAreaFlag = flag;
	}

	protected virtual void CreateEffectAtCharacter()
	{

	}

	protected virtual float GetHorizontalTranslate()
	{
		return 0.5f;
	}

	protected virtual float GetVerticalTranslate()
	{
		return 1.5f;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		bool res = base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);
		if (!res)
		{
			var gm = GetGameManager();
			m_Friend = gm.IsMyFriend(gm.m_MyPlayer, m_Parent);

			if (m_Friend)
			{
				SpellsWarnings.MakeSpellWarning(this, secondPoint, -GetPhysicsManager().GetGravityForPosition(secondPoint), c_SpellExecutionDelay + m_AttackTime, m_Parent, false);
			}
			if (gm.IsPointVisible(m_Parent.m_Transform.localPosition))
			{
				CreateEffectAtCharacter();
			}
		}

		if (res)
		{
			var g = -GetPhysicsManager().GetGravityForPosition(firstPoint);
			// The start moves GetHorizontalTranslate() along the unit direction to the target and
			// GetVerticalTranslate() times the negated gravity vector. With the defaults this is
			// 0.5 toward the target plus 1.5 times that vector.
			firstPoint += ((secondPoint - firstPoint).normalized * GetHorizontalTranslate() + g * GetVerticalTranslate());
			CreateShell(firstPoint, secondPoint);
		}
		return res;
	}

	protected virtual PrefabBufferAdvanced.TypePrefabInfo<ParabolicMover> GetPrefab()
	{
		return null;
	}

	public void CreateShell(Vector3 playerPosition, Vector3 touchPoint)
	{
		GameManager gm = GetGameManager();
		// Gravity is sampled at the midpoint between start and target and given to the mover as
		// the arc's up vector.
		Vector3 g = -GetPhysicsManager().GetGravityForPosition((touchPoint + playerPosition) / 2);
		var m = GetPrefab();
		// This needs a non-null prefab from an overriding GetPrefab, because the base version
		// returns null.
		Transform t = m.m_Transform;
		t.parent = gm.m_Spells;
		t.localPosition = playerPosition;

		var pm = m.m_Component;
		pm.Init(playerPosition, touchPoint, g, m_AttackTime, m_Parent, m_GravityScale);
		pm.m_ExplosionCallback = ExplosionCallBack;

		// m_Friend holds the value from the last CreateSpellFromServer call in which the base
		// returned false.
		if (!m_Friend)
		{
			gm.StartCoroutine(Effect(touchPoint));
		}
	}

	IEnumerator Effect(Vector3 touchPoint)
	{
		yield return new WaitForSeconds(m_AttackTime - m_EffectTime);
		SpellsWarnings.MakeSpellWarning(this, touchPoint, -GetPhysicsManager().GetGravityForPosition(touchPoint), m_EffectTime, m_Parent, false);
	}

	protected virtual GameObject GetExplosionPrefab()
	{
		return null;
	}

	protected virtual void ExplosionCallBack(ParabolicMover mover)
	{
		var gm = GetGameManager();
		Vector3 touchPoint = mover.GetCastPoint();

		// Only the decision-making side applies the area. Every side may still show the explosion
		// visual below.
		if (gm.IsResponsibleForDecisions())
		{
			SpellCastArea.CastSpellAreaAtPoint(this, touchPoint, m_SpellCastAreaFlag);
		}

		if (gm.IsPointCloseToBeVisible(touchPoint))
		{
			Vector3 g = -GetPhysicsManager().GetGravityForPosition(touchPoint);

			var o = GetExplosionPrefab();
			if (o != null)
			{
				var t = o.transform;
				t.parent = gm.m_Spells;
				t.localPosition = touchPoint;
				// The explosion effect is oriented so that its up matches the negated gravity at
				// the landing point.
				t.up = g;
			}
		}
	}
}
