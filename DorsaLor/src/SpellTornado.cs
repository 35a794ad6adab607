/*
 * A tornado area that slows and damages. On server confirmation a tornado prefab is placed at the
 * caster, turned toward the touch point around the local up, given the server creation time, and
 * registered as a periodic area for its life time. Each hit adds the shared slowdown debuff and
 * then the base damage. On the decision-making side only the caster's enemies are affected, while
 * other sides apply every hit they receive.
 */
using UnityEngine;

public class SpellTornado : SpellArea
{
	private DebuffSlowdown m_slowdown;
	private float m_SlowdownDuration;

	private float m_SlowdownValue;

	private float m_LifeTime;

	private float m_Period;

	public SpellTornado(
		int damage,
		float cooldown,
		float powerScale,
		float lifeTime,
		float period,
		float slowdownDuration,
		float slowdownValue) : base(damage, cooldown, powerScale)
	{
		this.m_LifeTime = lifeTime;
		this.m_Period = period;
		this.m_SlowdownDuration = slowdownDuration;
		this.m_SlowdownValue = slowdownValue;
	}

	protected override void ApplyParentChange()
	{
		// A single debuff is created per parent change and added to every target hit.
		m_slowdown = new DebuffSlowdown(m_SlowdownDuration, m_SlowdownValue);
		m_slowdown.m_ParentSpell = this;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		var gm = GetGameManager();
		if (!gm.IsResponsibleForDecisions() || gm.IsMyEnemy(m_Parent, target))
		{
			target.AddBuff(m_slowdown);
			return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
		}

		// A non-enemy on the decision-making side gets no debuff, and damageFromServer is returned
		// unchanged (0 by default).
		return damageFromServer;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint)) return false;
		CreateTornado(creationTime, firstPoint, secondPoint);

		return true;
	}

	private void CreateTornado(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
	{
		GameManager gm = GetGameManager();
		PrefabBufferAdvanced.PrefabInfoAreaSpell info = GetAndPreparePrefabInfoArea(PrefabSpellsCommon.Tornado);
		GameObject go = info.m_GameObject;

		Vector3 g = -GetPhysicsManager().GetGravityForPosition(playerPosition);

		go.transform.parent = gm.m_Spells;
		go.transform.localPosition = playerPosition;

		// The direction to the touch point goes through GetLookVectorProjection with g, and LookAt
		// faces that way using g as up.
		go.transform.LookAt(go.transform.position + PhysicsManager.GetLookVectorProjection((touchPoint - playerPosition), g), g);

		var tb = go.GetComponent<TornadoBehavior>();
		if (tb != null)
		{
			// Only prefabs that carry a TornadoBehavior receive the server creation time.
			tb.SetServerTime(creationTime);
		}

		// The area hits every period and is given back when its life time is over.
		gm.PrepareTriggerAreaFullMethod(creationTime, info, this, m_LifeTime, m_Period);
	}
}
