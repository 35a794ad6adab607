/*
 * A charge spell whose ball damages enemies, heals friends and then flies back to its caster, who
 * regains a charge on its arrival. On the authority, LaunchBall replaces the ball's destroy step
 * with BallWasStopped. That method calls ReturnBall to retarget the ball at the caster, and it
 * reports the return to the server. Clients run the same ReturnBall through
 * ReflectSpellFromServer. BallWasReturned removes the ball and may add a charge. Other spells
 * spend charges through TakePrice.
 */
using UnityEngine;

public class SpellDruidAttack : SpellBallWithCharges, ISpellForPrice
{
	private int m_HealVal;

	public SpellDruidAttack(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
		m_HealVal = GetValueForKey("hitpoints", json, baseJson).AsInt;
		m_IcoType = PrefabUnsorted.IcoDruidAttack;
	}

	public int GetChargesCount()
	{
		return GetStonesCount();
	}

	public void TakePrice(int price)
	{
		// Clamps the count between 0 and the maximum, so a price of 3 with 2 charges leaves 0.
		m_CurrentStonesCount = Mathf.Clamp(m_CurrentStonesCount - price, 0, GetMaxStonesCount());
	}

	public override bool CanAttackWithoutTarget()
	{
		return false;
	}

	public override SpellBallBase CloneSpellForReflection()
	{
		return null;
	}

	public override int GetTargetFlag()
	{
		return 3;
	}

	private void BallWasStopped(SpellTriggerBall trigger, SpellTrigger.DestroyType type, BaseObject target, Vector3Short direction)
	{
		// Turns the ball back toward the caster instead of destroying it, and tells the server so
		// other clients do the same.
		ReturnBall(UnnyNet.m_ServerTime, trigger.gameObject, trigger.m_Transform.localPosition);
		m_Parent.ReflectSpellOnServer(this, trigger.gameObject, 0, trigger.m_Transform.localPosition, Vector3.zero);
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchBall(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
	{
		PrefabBufferAdvanced.PrefabInfoBallObject prefabInfoBallObject = base.LaunchBall(creationTime, playerPosition, touchPoint);
		if (GetGameManager().IsResponsibleForDecisions())
		{
			// Hooks and targeting are set only where decisions are made; clients only move the
			// ball.
			prefabInfoBallObject.m_TriggerBall.SetInsteadDestroyCallback(BallWasStopped);
			prefabInfoBallObject.m_TriggerBall.m_TargetedFried = m_TargetToAttack;
			prefabInfoBallObject.m_TriggerBall.CanDamageMobInMovement(m_Parent);
		}
		return prefabInfoBallObject;
	}

	protected override PrefabsBuffer.PrefabInfo GetFakeObject()
	{
		return PrefabBufferAdvanced.GetInstantiatedPrefabDefault((!GetGameManager().IsMyFriend(m_Parent)) ? PrefabSpellsCommon.Druid_Fake : PrefabSpellsCommon.Druid_Fake, m_Parent.GetSkinForSpells(), this);
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		InstantiatedPrefabAtParent(PrefabSpellsCommon.Druid_Damage, target.m_Transform);
		return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
	}

	protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		// A server-supplied amount above zero wins; otherwise the configured heal is used.
		// AddHitPoints may change num, and the changed value is what gets synced.
		int num = ((damageFromServer > 0) ? damageFromServer : m_HealVal);
		target.AddHitPoints(this, ref flag, ref num, true);
		InstantiatedPrefabAtParent(PrefabSpellsCommon.Druid_Heal, target.m_Transform);
		return SyncEffectOnTargetFriend(target, flag, (ushort)num);
	}

	private void BallWasReturned(SpellTriggerBall trigger, SpellTrigger.DestroyType type, BaseObject target, Vector3Short direction)
	{
		// A charge returns only when the ball reaches its own caster and the ring is not full.
		if (target == m_Parent && GetStonesCount() < GetMaxStonesCount())
		{
			AddCharge();
		}
		GameManager gameManager = GetGameManager();
		GameObject ballTriggerObject = trigger.gameObject;
		Vector3Short directionForDestroy = direction;
		int finalMobId;
		// A missing target is sent as instance id 0.
		if (target == null)
		{
			finalMobId = 0;
		}
		else
		{
			BaseObject baseObject = target;
			finalMobId = baseObject.m_InstanceId;
		}
		gameManager.RemoveBallTrigger(ballTriggerObject, directionForDestroy, (ushort)finalMobId, c_SendDestroyRequest: true, type);
	}

	private void ReturnBall(ushort reflectionTime, GameObject obj, Vector3 reflectionPosition)
	{
		BaseObject baseObject = null;
		BallMovement_Target ballMovement_Target = obj.GetComponent<BallMovement_Target>();
		if (ballMovement_Target != null)
		{
			// Reads the previous target before retargeting, so the trigger can keep only that
			// target in its history.
			baseObject = ballMovement_Target.GetLastTarget();
			ballMovement_Target.ChangeTarget(m_Parent);
		}
		if (GetGameManager().IsResponsibleForDecisions())
		{
			SpellTriggerBallTarget component = obj.GetComponent<SpellTriggerBallTarget>();
			component.SetOnlyOneTargetAndClearOthersFromHistory(baseObject);
			component.SetInsteadDestroyCallback(BallWasReturned);
			component.m_TargetedFried = m_Parent;
		}
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
	{
		return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.Druid_Ball, PrefabSpellsCommon.Druid_Ball);
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		// The base replaces [count] first, then the heal value fills [hitpoints].
		loc = base.InsertParamsInLocalization(loc, player);
		return loc.Replace("[hitpoints]", m_HealVal.ToString());
	}

	public override bool ReflectSpellFromServer(ushort reflectionTime, ushort objTime, ushort objParent, BaseObject mob, Vector3 reflectionPosition, Vector3 reflectionVelocity)
	{
		// A reflection with no mob is this spell's return, so the matching ball is turned back and
		// the call counts as handled.
		if (mob == null)
		{
			GameObject ballTriggerById = GetGameManager().GetBallTriggerById(objTime, objParent);
			if (ballTriggerById != null)
			{
				ReturnBall(reflectionTime, ballTriggerById, reflectionPosition);
			}
			return true;
		}
		return false;
	}

	protected override GameObject GetExplosionPrefab()
	{
		return null;
	}

	protected override GameObject GetHitPrefab()
	{
		return null;
	}

	protected override GameObject GetExplosionDirectedPrefab()
	{
		return null;
	}
}
