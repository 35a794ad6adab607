/// <summary>
/// Warrior charge that moves the caster forward and pushes each enemy mob it hits along the charge
/// line. MakeBuff builds two movement buffs: one for the caster and one reused to move struck
/// enemies. On server creation, a trigger area is attached to the caster for the caster buff's
/// duration. Enemies the area catches go through ApplyEffectOnTargetEnemy, where only the deciding
/// side starts a push. The push end point is checked for collisions before the enemy buff prepares
/// its charge.
/// </summary>
public class SpellWarriorCharge : FastMovement, IDecCooldownSpell
{
	private float m_PushPower;

	private BuffFastMovement m_FastBuffEnemy;

	public SpellWarriorCharge(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
		m_PushPower = ElementBase.GetValueForKey("power", json, baseJson).AsFloat;
	}

	protected override void MakeBuff()
	{
		m_FastBuff = new BuffWarriorCharge(10f);
		m_FastBuffEnemy = new BuffFastMovement(10f);
		m_FastBuffEnemy.m_ParentSpell = this;
		// Pushed enemies move at the same charge speed as the caster.
		m_FastBuffEnemy.m_ChargeSpeed = m_ChargeSpeed;
	}

	public void AddDecreaseCooldownEffect(float value)
	{
		// Cuts the cooldown by a fraction of its current value: 0.2 on a 10 second cooldown leaves
		// 8. Repeated calls compound.
		c_CooldownSpell -= c_CooldownSpell * value;
	}

	public override void ApplySpecialEffectOnTarget(BaseObject target)
	{
		// The push end point mirrors the caster through the target: caster at (0,0,0) and target
		// at (2,0,0) gives (4,0,0), so the push is as long as the caster-to-target distance.
		ApplySpecialEffectOnTarget(target, target.GetLocalPosition(), target.GetLocalPosition() + (target.GetLocalPosition() - m_Parent.GetLocalPosition()));
	}

	public override void ApplySpecialEffectOnTarget(BaseObject target, UnityEngine.Vector3 firstVector, UnityEngine.Vector3 secondVector)
	{
		if (GetGameManager().IsResponsibleForDecisions())
		{
			// secondVector is passed by reference, so the end point used below is whatever the
			// collision check leaves. Sides that do not make decisions use it unchanged.
			FastMovement.CheckPointsForCollisionStatic(target, m_PushPower, firstVector, ref secondVector, out var _);
		}
		base.ApplySpecialEffectOnTarget(target, firstVector, secondVector);
		if (m_FastBuffEnemy != null)
		{
			m_FastBuffEnemy.PrepareCharging(firstVector, secondVector, target);
		}
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		// Only mobs are pushed and damaged. Any other enemy returns 0.
		if (target is GameMobBase)
		{
			if (GetGameManager().IsResponsibleForDecisions())
			{
				ApplySpecialEffectOnTarget(target);
			}
			return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
		}
		return 0;
	}

	public override bool CreateSpellFromServer(ushort creationTime, UnityEngine.Vector3 firstPoint, UnityEngine.Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		GameManager gameManager = GetGameManager();
		PrefabBufferAdvanced.PrefabInfoAreaSpell appropriatePrefabInfoArea = GetAppropriatePrefabInfoArea(PrefabSpellsCommon.Warrior_Charge, PrefabSpellsCommon.Warrior_Charge);
		UnityEngine.Transform transform = appropriatePrefabInfoArea.m_Transform;
		transform.parent = m_Parent.m_Transform;
		transform.localRotation = UnityEngine.Quaternion.identity;
		transform.localPosition = UnityEngine.Vector3.zero;
		transform.localScale = UnityEngine.Vector3.one;
		// The area lives as long as the caster's active buff, so enemies are caught only while the
		// charge is under way.
		gameManager.PrepareTriggerAreaFullMethod(creationTime, appropriatePrefabInfoArea, this, m_ActiveBuff.GetDuration(), float.MaxValue, destroyPlayers: false, instantTrigger: true);
		return true;
	}
}
