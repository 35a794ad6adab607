/*
 * A blink spell with an optional return. AddReverseEffect sets a callback window that starts at
 * the moment of a blink. Repeating the gesture inside that window sends the caster back to the
 * active buff's start point instead of blinking again, and releases the looping spark marker.
 * CheckGesture, the server-side check and UpdateSpell all compare the window against
 * realtimeSinceStartup minus m_LastBlinkTime. UpdateSpell drops the marker once the window has
 * closed. AddDamage derives this spell's damage from the parent's electric ball.
 */
using static GameGestures;
using SimpleJSONExt;
using UnityEngine;

public class SpellElectricBlink : FastMovement
{
	private float m_TimeToCallback;

	private BuffDecDamage m_DecDamage;

	private float m_LastBlinkTime;

	private GameObject m_ReturnObject;

	public SpellElectricBlink(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
	}

	public void AddReverseEffect(float time)
	{
		m_TimeToCallback = time;
	}

	public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint)
	{
		// The 0.1 s slack accepts a return slightly past the window. Example: with a 3 s window
		// and a blink at 10.0, a return at 13.05 passes, since 3 is at least 2.95. A return at
		// 13.2 fails.
		return (m_ActiveBuff != null && m_TimeToCallback >= Time.realtimeSinceStartup - m_LastBlinkTime - 0.1f) ? BaseObject.ErrorType.None : BaseObject.ErrorType.SpellIsNotReady;
	}

	public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		if (m_ActiveBuff != null)
		{
			m_ActiveBuff.StopCharging();
		}
		PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ElectricBigSpark, m_Parent.m_Transform, m_Parent.GetSkinForSpells());
		// The start point is relative to the game manager, so the game manager's world position is
		// added to get a world position.
		m_Parent.m_Transform.position = m_ActiveBuff.m_StartPoint + m_Parent.m_MyGameManager.m_Transform.position;
		m_ActiveBuff.m_CurrentTime = float.MaxValue;
		PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ET_Place, m_ActiveBuff.m_StartPoint, m_Parent.m_Transform.rotation, m_Parent.GetSkinForSpells());
		if (m_ReturnObject != null)
		{
			PrefabsBuffer.LetPrefabGo(m_ReturnObject);
			m_ReturnObject = null;
		}
		m_ActiveBuff = null;
		return true;
	}

	public void MovementWasStopped()
	{
		if (m_DecDamage != null)
		{
			m_Parent.AddBuff(m_DecDamage);
		}
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		// A window of 0.1 s or less records no blink time and spawns no return marker.
		if (m_TimeToCallback > 0.1f)
		{
			m_LastBlinkTime = Time.realtimeSinceStartup;
			m_ReturnObject = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ElectricBigSparkLoop, firstPoint, m_Parent.m_Transform.rotation, m_Parent.GetSkinForSpells());
		}
		return true;
	}

	public override bool CheckGesture(GestureTouch gesture)
	{
		if (m_GestureType == gesture.type)
		{
			if (m_ActiveBuff != null && m_TimeToCallback > Time.realtimeSinceStartup - m_LastBlinkTime)
			{
				CreateSpellAdditional(gesture);
			}
			else
			{
				CreateSpell(gesture);
			}
		}
		// Returns false whether or not the gesture matched.
		return false;
	}

	public override void UpdateSpell(float deltaTime)
	{
		base.UpdateSpell(deltaTime);
		if (m_ActiveBuff != null && m_ReturnObject != null && m_TimeToCallback <= Time.realtimeSinceStartup - m_LastBlinkTime)
		{
			Debug.LogWarning("RETURN");
			PrefabsBuffer.LetPrefabGo(m_ReturnObject);
			m_ReturnObject = null;
		}
	}

	public void AddDamage(float damagePercentage)
	{
		SpellElectricBall spellElectricBall = m_Parent.GetSpellByType(SpellType.ElectricBall) as SpellElectricBall;
		if (spellElectricBall != null)
		{
			// Example: ball damage 50 at 0.4 gives 20, and the result is truncated. Without an
			// electric ball, the damage stays as it was.
			m_Damage = (int)((float)spellElectricBall.m_Damage * damagePercentage);
		}
	}

	protected override void MakeBuff()
	{
		m_FastBuff = new BuffElectricBlink(10f);
	}
}
