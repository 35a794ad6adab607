/*
 * Static selectors that pick one spell from a bot's spell list; each returns null for a null or
 * empty list or when nothing qualifies. The attack and buff pickers filter by SpellClass flag and
 * readiness, then keep the ready spell with the largest c_CooldownSpell. The type lookups return
 * the first match, and the base-attack lookup maps a hero type to one SpellType.
 */
using System.Collections.Generic;

namespace DorsaLor.Mobs.Welrora.Sensor
{
	public class SpellHelper
	{
		public static ElementBase GetBestAttackSpell(List<ElementBase> spells)
		{
		    if (spells != null && spells.Count > 0)
		    {
		        // The mask test requires every Attack bit. Ties keep the earlier spell because the
		        // comparison is strict; ready spells with c_CooldownSpell 3 and 8 yield the 8.
		        // When no attack spell is ready, the result is null.
		        List<ElementBase> list = spells.FindAll(s => (s.CheckSpellClass() & SpellClass.Attack) == SpellClass.Attack);
		        if (list.Count > 0)
		        {
		            ElementBase spell = null;
		            list.ForEach(s =>
		            {
		                if (s.IsSpellReady())
		                {
		                    if (spell == null || s.c_CooldownSpell > spell.c_CooldownSpell)
		                    {
		                        spell = s;
		                    }
		                }
		            });
		            return spell;
		        }
		    }
		    return null;
		}

		/// <summary>
		/// Returns the first spell of that type, ready or not.
		/// </summary>
		public static ElementBase GetSpell(List<ElementBase> spells, SpellType type)
		{
			if (spells != null && spells.Count > 0)
			{
				for (int i = 0, length = spells.Count; i < length; i++)
				{
					if (spells[i].m_SpellType == type)
					{
						return spells[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Unlike the pickers, this does not check readiness; the first Food spell is returned.
		/// </summary>
		public static ElementBase GetFoodSpell(List<ElementBase> spells)
		{
		    if (spells != null && spells.Count > 0)
		    {
		        for (int i = 0, length = spells.Count; i < length; i++)
		        {
		            if (spells[i].m_SpellType == SpellType.Food)
		            {
		                return spells[i];
		            }
		        }
		    }
		    return null;
		}

		public static ElementBase GetBufSpell(List<ElementBase> spells)
		{
		    if (spells != null && spells.Count > 0)
		    {
		        // Food spells are excluded even when they carry the Buff flag, which leaves them
		        // to GetFoodSpell.
		        List<ElementBase> list = spells.FindAll(s => (s.CheckSpellClass() & SpellClass.Buff) == SpellClass.Buff && !(s.m_SpellType == SpellType.Food));
		        if (list.Count > 0)
		        {
		            ElementBase spell = null;
		            list.ForEach(s =>
		            {
		                if (s.IsSpellReady())
		                {
		                    if (spell == null || s.c_CooldownSpell > spell.c_CooldownSpell)
		                    {
		                        spell = s;
		                    }
		                }
		            });
		            return spell;
		        }
		    }
		    return null;
		}

		/// <summary>
		/// Scans only ready spells and returns the first whose type matches the hero's base attack;
		/// a hero type without a case returns null at the first ready spell.
		/// </summary>
		public static ElementBase GetBaseAttack(HeroType type, List<ElementBase> spells)
		{
			if (spells != null && spells.Count > 0)
			{
				foreach (ElementBase spel in spells)
				{
				    if (!spel.IsSpellReady()) continue;
					switch (type)
					{
						case HeroType.Destruction:
							if (spel.m_SpellType == SpellType.FireBall)
							{
								return spel;
							}
							break;
						case HeroType.Electric:
							if (spel.m_SpellType == SpellType.ElectricBall)
							{
								return spel;
							}
							break;
						case HeroType.Frost:
							if (spel.m_SpellType == SpellType.FrostBall)
							{
								return spel;
							}
							break;
						case HeroType.Monk:
							if (spel.m_SpellType == SpellType.MonkWaterSphere)
							{
								return spel;
							}
							break;
						case HeroType.Archer:
							if (spel.m_SpellType == SpellType.ArcherRangeAttack)
							{
								return spel;
							}
							break;
						case HeroType.Warrior:
							if (spel.m_SpellType == SpellType.WarriorAttack)
							{
								return spel;
							}
							break;
						case HeroType.Ninja:
							if (spel.m_SpellType == SpellType.NinjaAttack)
							{
								return spel;
							}
							break;
						default:
							return null;
					}
				}
				return null;
			}
			return null;
		}
	}
}
