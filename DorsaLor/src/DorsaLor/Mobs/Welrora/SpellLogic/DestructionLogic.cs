/*
 * Chooses fire spells for the bot each physics tick, after the base logic declines it. The
 * constructor measures the fire beam and fire spray prefabs and stores their reach in a static
 * table shared by every instance. FixedUpdate then walks a fixed priority list and uses those
 * ranges to decide when the beam and spray are worth casting. UsingChannelingSpell keeps an active
 * spray or beam aimed at the nearest enemy while a DebuffStunSpray buff is on the bot.
 */
using System;
using System.Collections.Generic;
using Vector3 = UnityEngine.Vector3;
using UnityEngine;
using Random = System.Random;
using Vector2 = UnityEngine.Vector2;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Mobs.Welrora.Sensor;

namespace DorsaLor.Mobs.Welrora.SpellLogic
{
	public class DestructionLogic : SpellLogic
	{
		static readonly float FIRE_BEAM_HP_CHECK = 0.8f;
		static readonly float FIRE_BEAM_FROM_DISTANCE = 0.55f;
		static readonly float FIRE_BEAM_TO_DISTANCE = 0.83f;
		
		/// <summary>
		/// Static, so values measured by the first instance that owns a spell serve all later
		/// instances. An instance without the spell stores nothing and leaves the measurement to a
		/// later instance that has it.
		/// </summary>
		private static readonly Dictionary<int, Dictionary<string, float>> m_SpellsParams = 
			new Dictionary<int, Dictionary<string, float>>();


		public DestructionLogic(IBot bot, IMoveSensor moveSensor, IVisionSensor visionSensor, Intellect intellect, List<ElementBase> spells)
			: base(bot, moveSensor, visionSensor, intellect, spells)
		{

			if (!m_SpellsParams.ContainsKey((int)SpellType.FireBeam))
			{
				var parameters = new Dictionary<string, float>();
				var spell = SpellHelper.GetSpell(GetSpells(), SpellType.FireBeam) as SpellFireBeam;
				if (spell != null)
				{
					// A temporary prefab instance is created only to read its collider length, and
					// it is destroyed right after.
					var instance = PrefabManager.GetInstantiatedPrefab(
						PrefabSpellsCommon.FireBeam, spell.m_Parent.GetSkinForSpells(), true);
					
					var length = instance.GetComponent<BoxCollider>().size.z;

					
					// Beam window example: a collider 10 units long gives a range of 5.5 to 8.3
					// units.
					parameters.Add("distance_from",  length * FIRE_BEAM_FROM_DISTANCE);
					parameters.Add("distance_to", length * FIRE_BEAM_TO_DISTANCE);
					m_SpellsParams[(int)SpellType.FireBeam] = parameters;
					
					UnityEngine.Object.Destroy(instance);
				}
			}
			
			if (!m_SpellsParams.ContainsKey((int)SpellType.FireSpray))
			{
				var parameters = new Dictionary<string, float>();
				var spell = SpellHelper.GetSpell(GetSpells(), SpellType.FireSpray) as SpellFireSpray;
				if (spell != null)
				{
					var instance = PrefabManager.GetInstantiatedPrefab(
						PrefabSpellsCommon.FireSpray, spell.m_Parent.GetSkinForSpells(), true);
					
					// The spray's reach is the full collider length; the cast check in FixedUpdate
					// uses 80 percent of it.
					parameters.Add("distance", instance.GetComponent<BoxCollider>().size.z);
					
					m_SpellsParams[(int)SpellType.FireSpray] = parameters;
					
					UnityEngine.Object.Destroy(instance);
				}
			}
		}

		public override bool FixedUpdate(float deltaTime)
		{
			// Base handling takes precedence; when it acts, no fire spell is chosen.
			if (base.FixedUpdate(deltaTime))
			{
				return true;
			}
			
			var target = GetTarget() ?? GetVisionSensor().GetNearestEnemyPrioritizePlayers();
		
			var fireball = SpellHelper.GetSpell(GetSpells(), SpellType.FireBall);
			
			// Non-player targets, including no target at all, only get a fireball, and the tick
			// counts as handled either way.
			if (!(target is GamePlayer))
			{
				if (fireball != null && fireball.IsSpellReady())
				{
					CastSpell(fireball, target);
					return true;
				}
				return true;
			}

			var enemyHealth = (float)target.HitPoints / target.MaxHitPoints;
			var distance = Vector3.Distance(GetBot().GetMyLocalPosition(), target.GetLocalPosition());
			
			var shield = SpellHelper.GetSpell(GetSpells(), SpellType.FireShield);
			if (shield != null && shield.IsSpellReady())
			{
				// Casting through object lets the as conversion compile whatever static type
				// GetBot returns; the result is null when the bot is not a BaseObject.
				CastSpell(shield, (object)GetBot() as BaseObject);
				return true;
			}
			
			var rings = SpellHelper.GetSpell(GetSpells(), SpellType.FireRings) as SpellFireRings;
			// Rings fire only when the target is strictly inside the rings' radius.
			if (rings != null && rings.IsSpellReady() && distance < rings.m_Radius)
			{
				CastSpell(rings, target);
				return true;
			}
			
			var mortar = SpellHelper.GetSpell(GetSpells(), SpellType.Mortar);
			if (mortar != null && mortar.IsSpellReady())
			{
				CastSpell(mortar, target);
				return true;
			}
			
			var pillar = SpellHelper.GetSpell(GetSpells(), SpellType.PillarOfFlame);
			if (pillar != null && pillar.IsSpellReady())
			{
				CastSpell(pillar, target);
				return true;
			}
			
			var fireBeam = SpellHelper.GetSpell(GetSpells(), SpellType.FireBeam) as SpellFireBeam;
			if (fireBeam != null && fireBeam.IsSpellReady())
			{
				// This lookup relies on the constructor having stored the entry, which happens
				// whenever this instance has the beam spell.
				Dictionary<string, float> parameters = m_SpellsParams[(int)SpellType.FireBeam];
				// Needs the target's health at 80 percent or below and its distance strictly
				// inside the window; otherwise the lower-priority spells are tried.
				if (enemyHealth <= FIRE_BEAM_HP_CHECK && parameters["distance_from"] < distance && parameters["distance_to"] > distance)
				{
					CastSpell(fireBeam, target);
					return true;
				}
			}
			
			
			var fireBoost = SpellHelper.GetSpell(GetSpells(), SpellType.FireBoost) as SpellFireBoost;
			if (fireBoost != null && fireBoost.IsSpellReady())
			{
				CastSpell(fireBoost, (object)GetBot() as BaseObject);
				return true;
			}
			
			var fireSpray = SpellHelper.GetSpell(GetSpells(), SpellType.FireSpray) as SpellFireSpray;
			if (fireSpray != null && fireSpray.IsSpellReady())
			{
				Dictionary<string, float> parameters = m_SpellsParams[(int)SpellType.FireSpray];
				// Example: with a 10-unit spray, the target must be closer than 8 units.
				if (distance < parameters["distance"] * 0.8f)
				{
					CastSpell(fireSpray, target);
					return true;
				}
			}
			
			var wall = SpellHelper.GetSpell(GetSpells(), SpellType.FireWall);
			if (wall != null && wall.IsSpellReady())
			{
				CastSpell(wall, target);
				return true;
			}
			

			
			if (fireball != null && fireball.IsSpellReady())
			{
				CastSpell(fireball, target);
				return true;
			}
			
			return false;

		}

		protected override bool UsingChannelingSpell(BaseObject nearestEnemy)
		{
			if (base.UsingChannelingSpell(nearestEnemy))
			{
				return true;
			}

			var buffs = GetBot().GetMyBuffs();

			BuffBase buf = null;
			
			// Only the first DebuffStunSpray buff matters, and the search stops there.
			for (var i = 0; i < buffs.Count; i++)
			{
				if (buffs[i].m_BuffType == BuffType.DebuffStunSpray)
				{
					buf = buffs[i];
					break;
				}
			}

			// While the buff is present, any spray or beam being cast is turned toward the nearest
			// enemy, and the method returns true even when neither spell is casting.
			if (buf != null)
			{
				var spray = SpellHelper.GetSpell(GetSpells(), SpellType.FireSpray) as SpellFireSpray;
				if (spray != null && spray.IsCasting())
				{
					spray.MoveSpell(nearestEnemy, GetIntellect());
				}

				var beam = SpellHelper.GetSpell(GetSpells(), SpellType.FireBeam) as SpellFireBeam;
				if (beam != null && beam.IsCasting())
				{
					beam.MoveSpell(nearestEnemy, GetIntellect());
				}
				
				return true;
			}

			return false;

		}
	}
}
