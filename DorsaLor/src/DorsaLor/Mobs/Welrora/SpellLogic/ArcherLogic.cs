/*
 * Chooses one archer spell per physics tick, once the base logic has declined the tick. The target
 * is the logic's current target or, failing that, the nearest visible enemy with players first.
 * Non-player targets only get the range attack, while players go through a fixed priority list
 * where the first ready spell whose condition holds is cast. The return value tells the caller
 * whether this tick was handled.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = System.Random;
using Vector3 = UnityEngine.Vector3;
using Rect = UnityEngine.Rect;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Mobs.Welrora.Sensor;


namespace DorsaLor.Mobs.Welrora.SpellLogic
{
	public class ArcherLogic : SpellLogic
	{
		private static readonly float SNIPER_SHOT_HP_CHECK = 0.6f;
		private static readonly int MIN_ARROWS_TO_DETONATE = 5;
		


		public ArcherLogic(IBot bot, IMoveSensor moveSensor, IVisionSensor visionSensor, Intellect intellect, List<ElementBase> spells)
			: base(bot, moveSensor, visionSensor, intellect, spells)
		{
		}

		public override bool FixedUpdate(float deltaTime)
		{
			// Base handling takes precedence; when it acts, no archer spell is chosen.
			if (base.FixedUpdate(deltaTime))
			{
				return true;
			}
			
			var target = GetTarget() ?? GetVisionSensor().GetNearestEnemyPrioritizePlayers();

			var rangeAttack = SpellHelper.GetSpell(GetSpells(), SpellType.ArcherRangeAttack) as SpellArcherRangeAttack;

			// Also true for a null target; this branch reports the tick as handled even when the
			// range attack is not ready.
			if (!(target is GamePlayer))
			{
				if (rangeAttack != null && rangeAttack.IsSpellReady())
				{
					CastSpell(rangeAttack, target);
					return true;
				}
				return true;
			}


			// Health fraction: for example, 55 of 100 hit points gives 0.55, which passes the 0.6
			// sniper shot limit.
			var enemyHealth = (float)target.HitPoints / target.MaxHitPoints;
			
			var jumpShot = SpellHelper.GetSpell(GetSpells(), SpellType.ArcherJumpShot);
			if (jumpShot != null && jumpShot.IsSpellReady())
			{
				CastSpell(jumpShot, target);
				return true;
			}
			
			var trap = SpellHelper.GetSpell(GetSpells(), SpellType.ArcherTrap);
			if (trap != null && trap.IsSpellReady())
			{
				CastSpell(trap, target);
				return true;
			}

			
			
			var sniperShot = SpellHelper.GetSpell(GetSpells(), SpellType.ArcherSniperShot);
			if (sniperShot != null && sniperShot.IsSpellReady() && enemyHealth <= SNIPER_SHOT_HP_CHECK)
			{
				CastSpell(sniperShot, target);
				return true;
			}
			
			var chains = SpellHelper.GetSpell(GetSpells(), SpellType.ArcherChains);
			if (chains != null && chains.IsSpellReady())
			{
				CastSpell(chains, target);
				return true;
			}

			
			var volley = SpellHelper.GetSpell(GetSpells(), SpellType.ArcherVolley);
			if (volley != null && volley.IsSpellReady())
			{
				CastSpell(volley, target);
				return true;
			}
			
			var evasion = SpellHelper.GetSpell(GetSpells(), SpellType.ArcherEvasion);
			if (evasion != null && evasion.IsSpellReady())
			{
				CastSpell(evasion, target);
				return true;
			}
			
			var massArrows = SpellHelper.GetSpell(GetSpells(), SpellType.ArcherMassArrows) as SpellArcherMassArrows;
			if (massArrows != null && massArrows.IsSpellReady())
			{
				CastSpell(massArrows, target);
				return true;
			}

			// Detonation targets the bot itself and needs the range attack spell to have counted
			// at least five arrows.
			var detonation = SpellHelper.GetSpell(GetSpells(), SpellType.ArcherDetonation) as SpellArcherDetonation;
			if (detonation != null && detonation.IsSpellReady() && rangeAttack != null &&
			    rangeAttack.GetArrowsCount() >= MIN_ARROWS_TO_DETONATE)
			{
				CastSpell(detonation, GetBot() as BaseObject);
				return true;
			}

			if (rangeAttack != null && rangeAttack.IsSpellReady())
			{
				CastSpell(rangeAttack, target);
				return true;
			}

			// False only when the target is a player and no spell was both ready and allowed.
			return false;




		}

		/// <summary>
		/// Adds no archer-specific channelling behaviour, so the result is the base class's result.
		/// </summary>
		protected override bool UsingChannelingSpell(BaseObject nearestEnemy)
		{
			if (base.UsingChannelingSpell(nearestEnemy))
			{
				return true;
			}
			
			return false;
		}
	}

}
