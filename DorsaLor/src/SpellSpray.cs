/*
 * A channelled spray whose direction can be steered. On server confirmation it parents an area
 * trigger to the caster that acts every period for the duration, and adds a silence debuff to the
 * caster. The buff returned for that debuff marks the channel as running. Additional requests
 * carry a new direction, and while the buff lasts UpdateSpell turns a GameMobBase caster toward
 * that direction at m_Speed radians per second. StopSpell removes the area on the decision-making
 * side and ends the buff.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellSpray : ActiveSpell
{
	protected float m_Duration;
	private float m_Period;

	/// <summary>
	/// The default of 4 is overwritten by the "speed" value in the constructor.
	/// </summary>
	private float m_Speed = 4.0f;

	private DebuffSilenceSpray m_Silence;
	private BuffBase m_CurrentBuff;

	private GameMobBase m_Mob;

	private PrefabBufferAdvanced.PrefabInfoAreaSpell m_SpellPrefab;

	bool m_Move;
	bool m_Start;

	Vector3 m_SpellAnimationDirection;

	public SpellSpray(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
	{
		m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
		m_Period = GetValueForKey("period", json, baseJson).AsFloat;
		m_Speed = GetValueForKey("speed", json, baseJson).AsFloat;

		// Full damage depends on both the duration and the period, so it is recomputed from the
		// two here.
		UpdateFullDamageForPeriodicSpells(m_Duration, m_Period);
	}

	public bool IsCasting()
	{
		return (m_CurrentBuff != null && m_CurrentBuff.isActive());
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();

		m_Silence = new DebuffSilenceSpray(m_Duration);
		m_Silence.m_ParentSpell = this;

		// This is null for casters that are not mobs, which disables turning.
		m_Mob = m_Parent as GameMobBase;
	}

	public void MoveSpell(BaseObject target, Intellect intellect)
	{
		// Sends the caster's and target's positions, so the direction received later points from
		// the caster to the target.
		m_Parent.SendSpellAdditionalRequest(this, m_Parent.GetLocalPosition(), target.GetLocalPosition());
	}

	protected virtual PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefab()
	{
		return null;
	}

	public void PrepareSpellForTutorial()
	{
		m_Duration = 999f;
		// The debuff was built with the old duration in ApplyParentChange, so it is updated here.
		// ApplyParentChange must have run first.
		m_Silence.SetDuration(m_Duration);
	}

	public void StopSpellFromTutorial()
	{
		m_Duration = 5f;
		m_Silence.SetDuration(m_Duration);
	}

	public override bool CheckAdditionalGesture(GameGestures.GestureTouch gesture)
	{
		// New directions are only requested while the channel buff is active.
		if (m_CurrentBuff != null && m_CurrentBuff.isActive())
		{
			CreateSpellAdditional(gesture, true);
		}
		return base.CheckAdditionalGesture(gesture);
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = loc.Replace("[duration]", m_Duration.ToString());
		loc = loc.Replace("[damage]", _FullDamage.ToString());

		return loc;
	}

	public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref UnityEngine.Vector3 FirstPoint, ref UnityEngine.Vector3 SecondPoint)
	{
		// Additional requests are always accepted.
		return BaseObject.ErrorType.None;
	}

	public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint)) return false;

		// A new direction takes effect only for mob casters that have a channel buff.
		if (m_Mob != null && m_CurrentBuff != null)
		{
			m_SpellAnimationDirection = (secondPoint - firstPoint);
			m_Move = true;
		}

		return true;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint)) return false;

		CreateSpray(creationTime, (secondPoint-firstPoint).normalized);
		m_CurrentBuff = m_Parent.AddBuff(m_Silence);

		m_SpellAnimationDirection = (secondPoint - firstPoint);
		// m_Start switches turning on at the end of the next UpdateSpell, so turning begins on the
		// update after that.
		m_Start = true;

		return true;
	}

	private void CreateSpray(ushort creationTime, Vector3 direction)
	{
		m_SpellPrefab = GetPrefab();
		Transform t = m_SpellPrefab.m_Transform;
		t.parent = m_Parent.m_Transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;

		var gm = GetGameManager();
		gm.PrepareTriggerArea(m_SpellPrefab, this, m_Duration, m_Period, false, true);
		PrefabWasInstantiatedForSpell(m_SpellPrefab.m_GameObject, true);

		gm.AddAreaTrigger(m_SpellPrefab.m_GameObject, creationTime, this, m_Duration, m_SpellPrefab.m_TriggerArea);
	}

	public override void StopSpell()
	{
		base.StopSpell();
		// Turning stops even when no buff is active.
		m_Start = m_Move = false;
		if (m_CurrentBuff != null && m_CurrentBuff.isActive())
		{
			var gm = GetGameManager();
			// Only the decision-making side removes the area. The prefab reference is cleared so
			// it is not removed twice.
			if (gm.IsResponsibleForDecisions() && m_SpellPrefab != null)
			{
				gm.RemoveAreaTrigger(m_SpellPrefab.m_GameObject, SpellTrigger.DestroyType.Normal, 0);
				m_SpellPrefab = null;
			}
			m_CurrentBuff.StopBuff();
		}
	}

	public override void UpdateSpell(float deltaTime)
	{
		base.UpdateSpell(deltaTime);

		if (m_Move)
		{
			if (m_Mob != null && m_CurrentBuff != null && m_CurrentBuff.GetDuration() > 0 && !m_Mob.IsDead())
			{
				Vector3 mf = m_Mob.m_Transform.forward;
				// The turn is limited to deltaTime * m_Speed radians. For example, speed 4 at
				// deltaTime 0.02 allows 0.08 rad, about 4.6 degrees, per update.
				mf = Vector3.RotateTowards(mf, m_SpellAnimationDirection, deltaTime * m_Speed, 1000f);

				m_Mob.ForceOrientation(mf);
			}
			else
			{
				// Turning ends once the buff has no duration left, the mob dies or there is no mob
				// or buff.
				m_Move = false;
			}
		}

		// This is checked after the turning block, so setting m_Move here only takes effect on the
		// next update.
		if (m_Start)
		{
			m_Move = true;
			m_Start = false;
		}
	}
}
