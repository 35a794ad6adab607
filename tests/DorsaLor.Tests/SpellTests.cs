/*
 * Tests the spell system against a JSON spell list in the server's shape.
 * SpellManager.PrepareSpells loads the list and GetSpell builds spell instances by type and level.
 * The tests check per-level overrides, haste, item charges, a buff's enemy tracking, lightning
 * chaining and the timing of a mob's group spell. MakePlayer builds the mobs for the scene-based
 * tests, each test adding its own GameManager.
 */
using SimpleJSONExt;
using UnityEngine;
using Xunit;

public class SpellTests
{
	// The spell list as the server sends it: shared "params" and one "params" per level.
	private const string c_Spells = "{\"FireBall\":{\"params\":{\"damage\":20,\"cd\":2,\"powerscale\":0.5,\"velocity\":12,\"distance\":18},"
		+ "\"levels\":[{\"params\":{\"damage\":25}},{\"params\":{\"damage\":40,\"cd\":3}}]}}";

	[Fact]
	public void SpellManagerBuildsTheFireBallFromItsLevelDataAndHasteShortensItsCooldown()
	{
		// GetSpell reads what PrepareSpells loaded, so each test loads the list itself instead of
		// relying on another test having done so.
		SpellManager.PrepareSpells(JSONNode.Parse(c_Spells).AsObject);

		// Level 2 picks the second entry of "levels", the one carrying damage 40 and cd 3.
		SpellFireBall ball = SpellManager.GetSpell(SpellType.FireBall, 2) as SpellFireBall;

		Assert.NotNull(ball);
		Assert.Equal(SpellType.FireBall, ball.m_SpellType);
		// Level 2 overrides damage and cooldown; velocity and distance come from the shared params.
		Assert.Equal(40, ball.m_Damage);
		Assert.Equal(3f, ball.c_CooldownSpell);
		Assert.Equal(12f, ball.m_Velocity);
		Assert.Equal(18f, ball.GetDistanceForUI());
		// A haste of 0.25 scales the cooldown by 1 - 0.25: 3 × 0.75 = 2.25, compared to three
		// decimal places.
		ball.CalculateHastedCooldown(0.25f);
		Assert.Equal(2.25f, ball.c_CooldownSpell, 3);
		// The description keeps the unhasted cooldown and the full damage.
		Assert.Equal("3 40", ball.InsertParamsInLocalization("[cooldown] [damage]", null));
	}

	[Fact]
	public void ItemChargesFillALimitedSpellUpToItsMaximum()
	{
		SpellManager.PrepareSpells(JSONNode.Parse(c_Spells).AsObject);
		ActiveSpell ball = SpellManager.GetSpell(SpellType.FireBall, 1) as ActiveSpell;
		// The cap must be set before charges are added, since it bounds what AddChanges can store.
		ball.MaxSpellCharges = 3;

		// No charges have been added yet, so the spell reports not having enough.
		Assert.False(ball.IsEnoughCharges());
		// Adding 5 against a cap of 3 stops the count at 3, which is both the maximum and enough
		// to cast.
		ball.AddChanges(5);
		Assert.Equal(3, ball.SpellChargesCount);
		Assert.True(ball.IsMaximumCharges());
		Assert.True(ball.IsEnoughCharges());
	}

	/// <summary>
	/// Builds a player on a new GameObject bound to the given manager and team, with 1000 passed to
	/// ChangeHitPoints so later asserts can compare hit points against that value.
	/// </summary>
	private static GamePlayer MakePlayer(string name, GameManager manager, BaseObject.MobTag team)
	{
		GamePlayer player = new GameObject(name).AddComponent<GamePlayer>();
		player.m_MyGameManager = manager;
		player.mobTag = team;
		player.ChangeHitPoints(1000);
		return player;
	}

	[Fact]
	public void ThirstOfBloodForgetsAnEnemyThatWentAway()
	{
		GameObject scene = new GameObject("GameManager");
		scene.SetActive(false);
		GameManager manager = scene.AddComponent<GameManager>();
		GamePlayer owner = MakePlayer("Owner", manager, BaseObject.MobTag.Team1);
		GamePlayer enemy = MakePlayer("Enemy", manager, BaseObject.MobTag.Team2);
		Collider enemyCollider = enemy.gameObject.AddComponent<SphereCollider>();
		BuffBase thirst = owner.AddBuff(new BuffThirstOfBlood(0.3f, 0.5f, 3f, 5f));
		thirst.m_Parent = owner;
		// The trigger listener is looked up only after the buff is added and is then driven by
		// hand with SendMessage, as no physics step runs here.
		ColliderCallbackBasic check = Object.FindObjectOfType<ColliderCallbackBasic>();

		// Enter followed by exit leaves the enemy seen once but no longer in reach when the buff
		// updates.
		check.SendMessage("OnTriggerEnter", enemyCollider);
		check.SendMessage("OnTriggerExit", enemyCollider);
		enemy.HitPoints = 200;
		// The enemy at low HP is far away now: no speed boost (whose visual has no art here).
		thirst.UpdateBuff(0.5f);

		Assert.DoesNotContain(owner.GetMobBuffs(), buff => buff is BloodIncSpeed);
	}

	[Fact]
	public void ALightningJumpsFromItsFirstMobToTheNextEnemyInReach()
	{
		GameObject scene = new GameObject("GameManager");
		scene.SetActive(false);
		GameManager manager = scene.AddComponent<GameManager>();
		GamePlayer caster = MakePlayer("Caster", manager, BaseObject.MobTag.Team1);
		GamePlayer first = MakePlayer("First", manager, BaseObject.MobTag.Team2);
		GamePlayer next = MakePlayer("Next", manager, BaseObject.MobTag.Team2);
		next.m_Transform.position = new Vector3(3f, 0f, 0f);
		first.m_InstanceId = 1;
		next.m_InstanceId = 2;
		manager.AddObjectForTracking(first);
		manager.AddObjectForTracking(next);
		SpellManager.PrepareSpells(JSONNode.Parse("{\"ElectricLightning\":{\"params\":{\"damage\":30},\"levels\":[{\"params\":{}}]}}").AsObject);
		SpellElectricLightning spell = (SpellElectricLightning)SpellManager.GetSpell(SpellType.ElectricLightning, 1);
		spell.m_Parent = caster;
		GameObject bolt = new GameObject("Bolt");
		bolt.AddComponent<SpellTriggerBall>();
		Lightning lightning = bolt.AddComponent<Lightning>();
		lightning.InitWithSpell(spell, 5f, 3, false);

		// The spell reports the first hit; the bolt then seeks the closest enemy not hit yet.
		lightning.EffectWasApplied(first);
		// FixedUpdate is pumped until the second mob loses hit points, with 30 calls as the bound
		// so a failing run still ends.
		for (int i = 0; i < 30 && next.HitPoints == 1000; i++)
			bolt.SendMessage("FixedUpdate");

		Assert.True(next.HitPoints < 1000);
		// The first mob keeps 1000 HP, so reporting the hit did not damage it and the bolt did not
		// strike it again.
		Assert.Equal(1000, first.HitPoints);
	}

	[Fact]
	public void AMobCastsAGroupsSpellOnlyOnceItsTargetHasBeenHeldForTheGroupsTime()
	{
		GameObject scene = new GameObject("GameManager");
		scene.SetActive(false);
		GameManager manager = scene.AddComponent<GameManager>();
		manager.m_PhysicsManager = scene.AddComponent<PhysicsManager>();
		GameAIBase mob = new GameObject("Mob").AddComponent<GameAIBase>();
		mob.m_MyGameManager = manager;
		mob.mobTag = BaseObject.MobTag.Team2;
		mob.ChangeHitPoints(1000);
		// With no delay between attacks, the group's hold time is the only wait left before a
		// cast.
		mob.c_DelayBetweenAttacks = 0f;
		GamePlayer enemy = MakePlayer("Enemy", manager, BaseObject.MobTag.Team1);
		enemy.m_Transform.position = new Vector3(5f, 0f, 0f);
		SpellManager.PrepareSpells(JSONNode.Parse(c_Spells).AsObject);
		mob.m_MobAbility = new GameAIBase.MobAbility();
		mob.m_MobAbility.m_MobGroups = new GameAIBase.MobAbility.GroupMob[2];
		for (int i = 0; i < 2; i++)
		{
			// Two groups that both wait a second after the target is taken.
			mob.m_MobAbility.m_MobGroups[i] = new GameAIBase.MobAbility.GroupMob(SpellType.FireBall, 18f, 1, 0f, 1f);
			// This sets the time condition of both groups, so neither can cast before the target
			// has been held long enough.
			mob.m_MobAbility.m_MobGroups[i].m_TimeCond = 1;
			mob.m_MobAbility.m_MobGroups[i].m_Spells[0].m_Spell = SpellManager.GetSpell(SpellType.FireBall, 1);
			mob.m_MobAbility.m_MobGroups[i].m_Spells[0].m_Spell.m_Parent = mob;
		}
		AIActiveAttack attack = new AIActiveAttack(mob);
		// The target is taken before the first Attack call, and the hold time is counted from
		// there.
		mob.SetTarget(new GameAIBase.EnemyAggro { Enemy = enemy }, false);

		// Each call advances 0.4 s: after 0.4 and 0.8 s the one-second hold is not met, and at 1.2
		// s it is, so only the third call casts.
		Assert.False(attack.Attack(0.4f));
		Assert.False(attack.Attack(0.4f));
		Assert.True(attack.Attack(0.4f));
	}
}
