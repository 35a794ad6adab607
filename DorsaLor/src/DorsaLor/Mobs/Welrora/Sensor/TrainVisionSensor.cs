/*
 * Extends the vision sensor for modes with team bosses and trampolines. AddBuildings picks out the
 * bot's own boss and the enemy boss by mob tag, and the enemy query reports the enemy boss instead
 * of roaming mobs.
 */
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.Sensor;
using Vector3 = UnityEngine.Vector3;

namespace DorsaLor.Mobs.Welrora.Sensor
{
	public class TrainVisionSensor : VisionSensor
	{
		private Team_Boss m_MyBoss;
		private Team_Boss m_EnemyBoss;
		private List<ArenaTrampoline> m_Trampolines = new List<ArenaTrampoline>();
		
		public void AddBuildings(Dictionary<ushort, BuildingBase> buildings)
		{
			foreach (var kv in buildings)
			{
				switch (kv.Value.m_BuildingType)
				{
					case BuildingType.Team_Boss:
						// A boss that shares the bot's mob tag is its own and any other is the
						// enemy; when there are several, the last one enumerated is kept.
						if (kv.Value.mobTag == m_Brain.GetBot().GetMobTag())
						{
							m_MyBoss = (Team_Boss) kv.Value;
						}
						else
						{
							m_EnemyBoss = (Team_Boss) kv.Value;
						}
						break;

				}
			}
	
		}

		public void AddTrampolines(List<ArenaTrampoline> trampolines)
		{
			// Stores the caller's list itself, so later changes to it show up through
			// GetTrampolines.
			m_Trampolines = trampolines;
		}

		protected override List<BaseObject> GetVisibleEnemies(bool players, bool bosses)
		{
			// The base mob scan is always off here. The bosses flag, which sits in the base's bots
			// position, only decides whether the enemy boss is added.
			var visible = base.GetVisibleEnemies(players, false);
		
			if (bosses)
			{
				var myPos = m_Brain.GetBot().GetMyLocalPosition();
				
				if (m_EnemyBoss != null && !m_EnemyBoss.IsDead())
				{
					// Inclusive bound: the boss counts at exactly 20 units (400 squared), while
					// the base enemy checks use a strict bound.
					if ((myPos - m_EnemyBoss.GetLocalPosition()).sqrMagnitude <= ENEMY_VISION_RADIUS_2)
					{
						visible.Add(m_EnemyBoss);
					}
				}
				
			}
			
			
			return visible;
		}

		public List<ArenaTrampoline> GetTrampolines()
		{
			return m_Trampolines;
		}
		
		public Team_Boss GetEnemyBoss()
		{
			return m_EnemyBoss;
		}
		
		public Team_Boss GetMyBoss()
		{
			return m_MyBoss;
		}
	}
}
