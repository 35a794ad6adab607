/*
 * Checks BaseObject's combat arithmetic: armour, resistance and penetration, crits, shields,
 * reflection, heal caps, buff stacking and dispels. Each test builds an inactive GameManager and
 * fresh 200-point mobs, drives DamageMob, AddBuff or AddHitPoints, and reads back the returned
 * amounts and HitPoints. m_Parent names each buff's caster, and the caster's characteristics are
 * the ones that apply.
 */
using UnityEngine;
using Xunit;

public class DamageTests
{
	/// <summary>
	/// Every mob starts at 200 hit points, which is the ceiling the heal test runs into.
	/// </summary>
	private static BaseObject Make(string name, GameManager manager)
	{
		BaseObject obj = new GameObject(name).AddComponent<BaseObject>();
		obj.m_MyGameManager = manager;
		obj.ChangeHitPoints(200);
		return obj;
	}

	[Fact]
	public void ArmourCutsPhysicalAndResistanceMagicDamageLessTheCastersPenetration()
	{
		GameObject scene = new GameObject("GameManager");
		scene.SetActive(false);
		GameManager manager = scene.AddComponent<GameManager>();
		BaseObject caster = Make("Caster", manager);
		BaseObject target = Make("Target", manager);
		target.AddBuffCharacteristic(CharacteristicType.Armor, 0.4f);
		target.AddBuffCharacteristic(CharacteristicType.Resistance, 0.5f);
		caster.AddBuffCharacteristic(CharacteristicType.ArmorPenetration, 0.25f);
		BuffBase spell = new BuffBase();
		spell.m_Parent = caster;

		byte flag = 0;
		int damage = 100;
		spell.m_DamageType = DamageType.Physic;
		// Penetration scales armour rather than subtracting from it: 100 × (1 − 0.4 × 0.75) = 70,
		// whereas 0.4 − 0.25 would give 85.
		Assert.Equal(70, target.DamageMob(spell, ref flag, ref damage));
		damage = 100;
		spell.m_DamageType = DamageType.Magic;
		// Magic meets resistance, and the caster's armour penetration does not pierce it.
		Assert.Equal(50, target.DamageMob(spell, ref flag, ref damage));
		Assert.Equal(80, target.HitPoints);
		// A sure critical hit doubles the damage before the defence and flags it.
		caster.AddBuffCharacteristic(CharacteristicType.CriticalRaiting, 1f);
		flag = 0;
		damage = 10;
		// The spell is still magic from the earlier switch: 10 doubles to 20, and resistance
		// halves it back to 10.
		Assert.Equal(10, target.DamageMob(spell, ref flag, ref damage));
		Assert.Equal(1, flag);
	}

	[Fact]
	public void AHitWithNoCasterIsTakenInFull()
	{
		GameObject scene = new GameObject("GameManager");
		scene.SetActive(false);
		GameManager manager = scene.AddComponent<GameManager>();
		BaseObject target = Make("Target", manager);
		BuffBase spell = new BuffBase();

		byte flag = 0;
		int damage = 50;
		// With m_Parent unset and no defence on the target, the full 50 lands: 200 − 50 = 150.
		Assert.Equal(50, target.DamageMob(spell, ref flag, ref damage));
		Assert.Equal(150, target.HitPoints);
	}

	[Fact]
	public void ARepeatedBuffStacksUpToItsMaximumKeepingTheLongerDurationAndTheStrongerBase()
	{
		GameObject scene = new GameObject("GameManager");
		scene.SetActive(false);
		GameManager manager = scene.AddComponent<GameManager>();
		BaseObject caster = Make("Caster", manager);
		BaseObject target = Make("Target", manager);
		BuffBase template = new BuffBase();
		template.m_Parent = caster;
		template.m_MaxStacksCount = 3;
		template.m_Damage = 10;
		template.SetDuration(5f);

		// AddBuff stores a copy bound to the target, so later checks must use the returned buff,
		// not the template.
		BuffBase buff = target.AddBuff(template);
		Assert.NotSame(template, buff);
		Assert.Same(target, buff.m_Target);

		BuffBase stronger = template.ShallowCopy();
		stronger.m_Damage = 15;
		stronger.SetDuration(8f);
		Assert.Same(buff, target.AddBuff(stronger));
		Assert.Same(buff, target.AddBuff(template));
		// This is the fourth add of a three-stack buff, so it is capped, and 45 = 3 × 15 shows the
		// 15 base survives the later adds of 10.
		Assert.Same(buff, target.AddBuff(template));
		// Three stacks at most, each worth the stronger base; the shorter refresh leaves 8 s.
		Assert.Equal(3, buff.m_StacksCount);
		Assert.Equal(45, buff.m_Damage);
		Assert.Equal(8f, buff.GetDuration());
		Assert.Single(target.GetMobBuffs());

		buff.UpdateBuff(8f);
		Assert.False(buff.isActive());
		// Running out the duration makes the buff inactive but does not mark it for removal; those
		// are separate states.
		Assert.False(buff.ShouldHaveBeenRemoved());
		target.m_CanApplyBuffs = false;
		// A mob that refuses buffs makes AddBuff return null, so callers must check the result.
		Assert.Null(target.AddBuff(new BuffBase()));
	}

	[Fact]
	public void AnAbsorbShieldSoaksHitsUntilItsPoolRunsOutThenTheRestMeetsArmour()
	{
		GameObject scene = new GameObject("GameManager");
		scene.SetActive(false);
		GameManager manager = scene.AddComponent<GameManager>();
		BaseObject caster = Make("Caster", manager);
		BaseObject target = Make("Target", manager);
		target.AddBuffCharacteristic(CharacteristicType.Armor, 0.5f);
		BuffAbsorbDamage shield = new BuffAbsorbDamage(10f, 50);
		shield.m_Parent = target;
		// The cast keeps hold of the stored copy, which is the only one whose pool and state
		// change.
		shield = (BuffAbsorbDamage)target.AddBuff(shield);
		BuffBase spell = new BuffBase();
		spell.m_Parent = caster;

		byte flag = 0;
		int damage = 30;
		Assert.Equal(0, target.DamageMob(spell, ref flag, ref damage));
		Assert.Equal(200, target.HitPoints);
		// 20 left in the pool: 20 of the next 60 get through, halved by armour, and the shield ends.
		damage = 60;
		// The pool has 50 − 30 = 20 left and takes 20 of the 60; the other 40 meet armour 0.5, so
		// 20 lands, leaving 180.
		Assert.Equal(20, target.DamageMob(spell, ref flag, ref damage));
		Assert.Equal(180, target.HitPoints);
		Assert.False(shield.isActive());
		// A heal stops at the maximum and reports only what it restored.
		int heal = 50;
		// From 180 with a 200 ceiling, 50 of healing restores only 20.
		Assert.Equal(20, target.AddHitPoints(spell, ref flag, ref heal));
		Assert.Equal(200, target.HitPoints);
	}

	[Fact]
	public void ReflectedDamageIsNotReflectedBack()
	{
		GameObject scene = new GameObject("GameManager");
		scene.SetActive(false);
		GameManager manager = scene.AddComponent<GameManager>();
		BaseObject attacker = Make("Attacker", manager);
		BaseObject target = Make("Target", manager);
		foreach (BaseObject holder in new[] { attacker, target })
		{
			BuffDamageDecrease mirror = new BuffDamageDecrease(10f, 0f);
			mirror.SetReflectDamage(0.5f);
			mirror.m_Parent = holder;
			holder.AddBuff(mirror);
		}
		BuffBase spell = new BuffBase();
		spell.m_Parent = attacker;

		byte flag = 0;
		int damage = 100;
		// The mirror's decrease is 0, so the target takes the full 100.
		Assert.Equal(100, target.DamageMob(spell, ref flag, ref damage));
		// Half comes back to the attacker once, and goes no further.
		Assert.Equal(150, attacker.HitPoints);
		// The attacker's 50 is not bounced back by its own mirror, which would have cost the
		// target another 25.
		Assert.Equal(100, target.HitPoints);
	}

	[Fact]
	public void EnemiesDispelBuffsFriendsDispelDebuffsAndPassiveOnesStay()
	{
		GameObject scene = new GameObject("GameManager");
		scene.SetActive(false);
		GameManager manager = scene.AddComponent<GameManager>();
		BaseObject target = Make("Target", manager);
		BuffBase buff = new BuffBase();
		DebuffBase debuff = new DebuffBase(5f);
		BuffBase passive = new BuffBase();
		passive.m_Passive = true;
		// One caster each, so none of them counts as a refresh of another.
		buff.m_Parent = Make("Friend", manager);
		debuff.m_Parent = Make("Enemy", manager);
		passive.m_Parent = target;
		buff.SetDuration(5f);
		target.AddBuff(buff);
		target.AddBuff(debuff);
		target.AddBuff(passive);

		Assert.Equal(1, target.RemoveAllPositiveBuffs());
		Assert.Equal(1, target.RemoveAllNegativeDeBuffs());
		// A second call finds nothing left and returns 0.
		Assert.Equal(0, target.RemoveAllNegativeDeBuffs());
		Assert.True(Assert.Single(target.GetMobBuffs()).m_Passive);
	}
}
