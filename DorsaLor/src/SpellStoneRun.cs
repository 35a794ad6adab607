/*
 * After a confirmed cast, this spell drops a series of stones around the cast point. Once per
 * period the deciding side picks a random point within the radius and requests an additional cast.
 * Each confirmed request shows a charge effect, then launches a ball one second later along the
 * original cast direction. The series ends when the confirmed count reaches the maximum. Enemies
 * hit are stunned, and a SpellLavaBall built from the same JSON shares the caster and spell type.
 */
using System.Collections;
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellStoneRun : SpellBallBase, ILavaSpells {
	public SpellLavaBall m_LavaSpell;

	private const float LaunchBallDelay = 1.0f;

	private float m_Period;
	private int m_MaxStonesCount;

	/// <summary>
	/// A confirmed cast resets this state; it is then advanced by UpdateSpell and by each confirmed
	/// stone.
	/// </summary>
	private bool m_Activated;
	private float m_Time;
	private float m_Radius;

	private Vector3 m_CastPoint;
	private Vector3 m_RightVector;
	private Vector3 m_ForwardVector;

	private Vector3 m_CastDirection;

	private int m_CurrentStonesCount;

	private DebuffStun m_Stun;

	public SpellStoneRun(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson) {
		m_Period = GetValueForKey("period", json, baseJson).AsFloat;
		m_Radius = GetValueForKey("radius", json, baseJson).AsFloat;
		m_MaxStonesCount = GetValueForKey("count", json, baseJson).AsInt;
		m_Stun = new DebuffStun(GetValueForKey("duration", json, baseJson).AsFloat);
		m_DamageType = DamageType.Physic;

		m_LavaSpell = new SpellLavaBall(json, baseJson);
	}

	public ElementBase GetLavaSpell()
	{
		return m_LavaSpell;
	}

	protected override GameObject GetExplosionPrefab()
	{
		return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.EarthBallDisappear, m_Parent.GetSkinForSpells());
	}

	protected override GameObject GetHitPrefab()
	{
		return PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthStoneRunHitEnemy : PrefabSpellsCommon.EarthStoneRunHit, m_Parent.GetSkinForSpells());
	}

	protected override GameObject GetExplosionDirectedPrefab()
	{
		return PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthStoneRunDestroyEnemy : PrefabSpellsCommon.EarthStoneRunDestroy, m_Parent.GetSkinForSpells());
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();

		m_Stun.m_ParentSpell = this;

		if (m_LavaSpell.m_Parent == null)
		{
			m_LavaSpell.m_Parent = m_Parent;
			m_LavaSpell.m_SpellType = m_SpellType;
		}
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
	{
		return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.EarthBallRun, PrefabSpellsCommon.EarthBallRunEnemy);
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		if (m_Stun != null)
		{
			target.AddBuff(m_Stun);
		}

		return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
	}

	public override void UpdateSpell(float deltaTime)
	{
		base.UpdateSpell(deltaTime);

		if (m_Activated)
		{
			m_Time += deltaTime;

			// Requests repeat on every update while the timer is at or past the period, until a
			// confirmed stone subtracts a period.
			if (m_Time >= m_Period && GetGameManager().IsResponsibleForDecisions())
			{
				// The angle and radius are uniform, so points gather toward the centre. An angle
				// of 0 with rad 2 puts the point 2 units along the forward vector captured at cast
				// time.
				float angle = Random.value * 2 * Mathf.PI;
				float rad = Random.value * m_Radius;

				Vector3 point = m_CastPoint + m_RightVector * (Mathf.Sin(angle) * rad) + m_ForwardVector * (Mathf.Cos(angle) * rad);

				m_Parent.SendSpellAdditionalRequest(this, point, point + m_CastDirection);
			}
		}
	}

	public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint)
	{
		return m_Activated && m_Time > m_Period ? BaseObject.ErrorType.None : BaseObject.ErrorType.NoActiveItem;
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchBall(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
	{
		// No ball is produced here; stones are launched through LaunchBallWithDelay instead.
		return null;
	}

	private IEnumerator LaunchBallWithDelay(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
	{
		// The charge effect appears at once at the player position, facing the touch point. The
		// ball starts 1.5 units above that position, against gravity, after LaunchBallDelay.
		Vector3 vectorUp = -GetPhysicsManager().GetGravityForPosition(playerPosition);
		Vector3 fromPoint = playerPosition + vectorUp * 1.5f;

		Vector3 forwardMove = touchPoint - playerPosition;

		// Requests use point + m_CastDirection, so this comes out as the original cast direction.
		forwardMove.Normalize();

		GameObject effect = PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthStoneChargeEffectEnemy : PrefabSpellsCommon.EarthStoneChargeEffect, m_Parent.GetSkinForSpells());
		Transform effectTrm = effect.transform;
		effectTrm.localPosition = playerPosition;
		effectTrm.LookAt(touchPoint, vectorUp);

		yield return new WaitForSeconds(LaunchBallDelay);

		LaunchSpellBall(creationTime, fromPoint, forwardMove, vectorUp, GetPrefab());
	}

	public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}

		GetScriptForCoroutines().StartCoroutine(LaunchBallWithDelay(creationTime, firstPoint, secondPoint));

		m_CurrentStonesCount++;

		// Subtracting the period keeps any leftover time: a period of 0.5 with the timer at 0.6
		// leaves 0.1 toward the next stone.
		m_Time -= m_Period;

		// The test is for equality, so with a maximum of zero or less this check never turns the
		// series off.
		if (m_CurrentStonesCount == m_MaxStonesCount)
		{
			m_Activated = false;
		}

		return true;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			// When the base call declines, only a charge-magic effect is shown at the caster,
			// aligned to its up.
			m_Effect = PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.EarthStoneChargeMagicEnemy : PrefabSpellsCommon.EarthStoneChargeMagic, m_Parent.GetSkinForSpells());
			Transform transform = m_Effect.transform;
			transform.localPosition = m_Parent.GetLocalPosition();
			transform.up = m_Parent.m_Transform.up;
			return false;
		}
			
		m_Activated = true;
		m_Time = 0;
		m_CastPoint = firstPoint;

		// The caster's axes at cast time fix the plane of the random drop points for the whole
		// series.
		m_RightVector = m_Parent.m_Transform.right;
		m_ForwardVector = m_Parent.m_Transform.forward;

		m_CastDirection = (secondPoint - firstPoint).normalized;

		m_CurrentStonesCount = 0;

		return true;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		if (m_ParentId == SpellType.StoneRun)
		{
			// These placeholders are filled only for the StoneRun type itself.
			loc = loc.Replace("[count]", m_MaxStonesCount.ToString());
			loc = loc.Replace("[duration]", m_Stun.GetDuration().ToString());
		}
		return base.InsertParamsInLocalization(loc, player);
	}
}
