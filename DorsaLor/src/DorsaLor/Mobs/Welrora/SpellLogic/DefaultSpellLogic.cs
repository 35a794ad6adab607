/*
 * Spell logic that adds no spells of its own: each fixed step and channeling check returns true
 * only when the base SpellLogic handled it.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using Random = System.Random;
using Rect = UnityEngine.Rect;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Mobs.Welrora.Sensor;

namespace DorsaLor.Mobs.Welrora.SpellLogic
{
	/// <summary>
	/// Uses only the shared base behaviour; neither override adds anything to the base result.
	/// </summary>
	public class DefaultSpellLogic : SpellLogic
	{


		public DefaultSpellLogic(IBot bot, IMoveSensor moveSensor, IVisionSensor visionSensor, Intellect intellect, List<ElementBase> spells)
			: base(bot, moveSensor, visionSensor, intellect, spells)
		{
		}

		public override bool FixedUpdate(float deltaTime)
		{
			if (base.FixedUpdate(deltaTime))
			{
				return true;
			}
			
			// False marks the step unhandled; ArcherLogic and DestructionLogic reach their own
			// spell lists at this point instead.
			return false;
		}

		protected override bool UsingChannelingSpell(BaseObject nearestEnemy)
		{
			if (base.UsingChannelingSpell(nearestEnemy))
			{
				return true;
			}

			// No debuff-driven steering follows, unlike DestructionLogic.
			return false;
		}
	}
}
