/*
 * Keeps the bot's view of other players and answers proximity queries for the decision logic.
 * AddPlayer and RemovePlayer sort players into teammate and enemy lists by calling IsFriend
 * against the bot, and they notify registered listeners after each call; AddFlags collects arena
 * flags. Every query reads the bot's current position through the brain, so SetBrain must run
 * before any player is added or any query is made. Distances are compared as squared values
 * against the radius constants. Subclasses reuse the protected lists and can override
 * GetVisibleEnemies to change what counts as a visible enemy.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using Object = System.Object;
using Vector3 = UnityEngine.Vector3;
using DorsaLor.Mobs.Welrora.Sensor.Move;
using DorsaLor.Mobs.Welrora.Sensor;

namespace DorsaLor.Mobs.Welrora.Sensor
{
    public class VisionSensor : MonoBehaviour, IVisionSensor, ISensor
    {
        /// <summary>
        /// Each radius is paired with its square (8→64, 30→900, 20→400, 22→484, buffer 8→64), so
        /// queries can compare sqrMagnitude without taking a square root.
        /// </summary>
        private static readonly float VISION_RADIUS_FOR_DROPED_MY_FLAG = 8f;
        public static readonly float VISION_RADIUS_FOR_DROPED_MY_FLAG_2 = VISION_RADIUS_FOR_DROPED_MY_FLAG * VISION_RADIUS_FOR_DROPED_MY_FLAG;
        private const float VISION_DYING_ALLY_RADIUS = 30f;
        public const float VISION_DYING_ALLY_RADIUS_2 = VISION_DYING_ALLY_RADIUS * VISION_DYING_ALLY_RADIUS;
        private const float VISION_RADIUS = 20f;
        public const float VISION_RADIUS_2 = VISION_RADIUS * VISION_RADIUS;

        private const float ENEMY_VISION_RADIUS = 20f;
        public const float ENEMY_VISION_RADIUS_2 = ENEMY_VISION_RADIUS * ENEMY_VISION_RADIUS;

        private const float TOWER_VISION_RADIUS = 22f;
        public const float TOWER_VISION_RADIUS_2 = TOWER_VISION_RADIUS * TOWER_VISION_RADIUS;

        /// <summary>
        /// Multicast delegate: each AddOnPlayersChangesListener call appends another handler, and a
        /// handler added twice runs twice.
        /// </summary>
        private UnityAction m_OnPlayerChanged;

        private const float BUF_VISION_RADIUS = 8f;
        public const float BUF_VISION_RADIUS_2 = BUF_VISION_RADIUS * BUF_VISION_RADIUS;


        protected IBrain m_Brain;
        protected float m_Vision = VISION_RADIUS;
        
        
        protected List<BaseObject> m_Enemies = new List<BaseObject>();
        protected List<GamePlayer> m_Teammates = new List<GamePlayer>();
        private List<GameObject> m_SpellsAround = new List<GameObject>();
        private List<ArenaFlag> m_Flags = new List<ArenaFlag>();
        
        public void Start()
        {
        }

        public void AddOnPlayersChangesListener(UnityAction ac)
        {

            m_OnPlayerChanged += ac;
        }

        public float GetVisionRadius()
        {
            return m_Vision;
        }

        public void SetBrain(IBrain brain)
        {
            m_Brain = brain;
        }
        public void FixedUpdateObject(float deltaTime){}

        public void AddPlayer(PlayersInfo player)
        {

            // The bot itself and entries without an avatar are never stored.
            if (player == null
                || player.avatar == null
                || player.avatar.Equals(m_Brain.GetBot()))
            {
                return;
            }

            var isFriend = player.avatar.IsFriend(m_Brain.GetBot() as BaseObject);
      

            if (isFriend)
            {
                // The Contains checks keep each avatar at most once per list.
                if (!m_Teammates.Contains(player.avatar))
                {
                    m_Teammates.Add(player.avatar);
                }
            }
            else
            {
                if (!m_Enemies.Contains(player.avatar))
                {
                    m_Enemies.Add(player.avatar);
                }
            }

            // Listeners fire after every accepted call, even when the avatar was already listed
            // and nothing changed.
            if (m_OnPlayerChanged != null)
            {
                m_OnPlayerChanged();
            }
        }
        
        public void AddFlags(List<ArenaFlag> flags)
        {
            // A null list is ignored; flags are appended without any duplicate check.
            if (flags != null)
            {
                m_Flags.AddRange(flags);
            }
        }

        public bool IsMyFlagDroppedBeside()
        {
            // Only the first flag carrying the bot's own mob tag is considered, and only its
            // distance is tested: the result is true when it is strictly within 8 units.
            var flag = m_Flags.FirstOrDefault(f => f.m_FlagTag == m_Brain.GetBot().GetMobTag());
            if (flag != null)
            {
                var distSqr = (m_Brain.GetBot().GetMyLocalPosition() - flag.GetLocalPosition()).sqrMagnitude;
                return distSqr < VISION_RADIUS_FOR_DROPED_MY_FLAG_2;
            }

            return false;
        }
        
        public void RemovePlayer(PlayersInfo player)
        {

            // The list to remove from is chosen by asking IsFriend again, so it follows the
            // relation at the time of removal.
            var isFriend = player.avatar.IsFriend(m_Brain.GetBot() as BaseObject);
            
            if (isFriend)
            {
                if (m_Teammates.Contains(player.avatar))
                {
                    m_Teammates.Remove(player.avatar);
                }
            }
            else
            {
                if (m_Enemies.Contains(player.avatar))
                {
                    m_Enemies.Remove(player.avatar);
                }
            }
          

            if (m_OnPlayerChanged != null)
            {
                m_OnPlayerChanged();
            }
        }

        public void onTriggerStay(SpellTrigger trigger, bool inside)
        {
            
        }

        public GameObject GetNearestSpell()
        {
            var myPos = m_Brain.GetBot().GetMyLocalPosition();
            // Candidates are first limited to spells strictly within 20 units, then scanned for
            // the smallest distance; on a tie, the earlier spell stays.
            var spellsAround = m_SpellsAround.FindAll(spell => (spell.transform.localPosition - myPos).sqrMagnitude < VISION_RADIUS_2);
            var count = spellsAround.Count;
            if (count == 0)
            {
                return null;
            }

            var nearestSpell = spellsAround[0];
            var minDist = Vector3.Distance(nearestSpell.transform.localPosition, myPos);

            if (count <= 1)
            {
                return nearestSpell;
            }

            for (var i = 1; i < count; i++)
            {
                var dist = Vector3.Distance(spellsAround[i].transform.localPosition, myPos);
                
                if (dist >= minDist)
                {
                    continue;
                }
                
                minDist = dist;
                nearestSpell = spellsAround[i];
            }
            
            return nearestSpell;
        }
        
        public bool HasVisibleEnemy()
        {
            var pos = m_Brain.GetBot().GetMyLocalPosition();
            for (int i = 0, n = m_Enemies.Count; i < n; i++)
            {
                var enemy = m_Enemies[i];
            
                // Dead or hidden enemies are skipped, and the first living, visible enemy strictly
                // within 20 units ends the scan.
                if (enemy.IsDead() || !enemy.IsVisible())
                {
                    continue;
                }

                var enemyPos = enemy.GetLocalPosition();
            
                var distSqr = (enemyPos - pos).sqrMagnitude;
                if (distSqr < ENEMY_VISION_RADIUS_2)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Distance-only test for any position, with a strict bound and no visibility or death
        /// checks.
        /// </summary>
        public bool IsEnemyVisible(Vector3 position)
        {
            var pos = m_Brain.GetBot().GetMyLocalPosition();
            var distSqr = (pos - position).sqrMagnitude;
            return distSqr < ENEMY_VISION_RADIUS_2;
        }

        /// <summary>
        /// Builds a new list on each call. Players come from the enemy list and must be alive,
        /// visible and strictly within 20 units. Bots come from the bot's mob table, and only
        /// walking mobs that are alive, carry a different mob tag and lie within the same radius
        /// are included.
        /// </summary>
        protected virtual List<BaseObject> GetVisibleEnemies(bool players, bool bots)
        {
            var pos = m_Brain.GetBot().GetMyLocalPosition();
            var visible = new List<BaseObject>(32);
			
            if (players)
            {
                for (int i = 0, n = m_Enemies.Count; i < n; i++)
                {
                    var enemy = m_Enemies[i];
				
                    if (enemy.IsDead() || !enemy.IsVisible())
                    {
                        continue;
                    }

                    if ((enemy.GetLocalPosition() - pos).sqrMagnitude < ENEMY_VISION_RADIUS_2)
                    {
                        visible.Add(enemy);
                    }
                }
			
            }
		
            if (bots)
            {
                var mobs = m_Brain.GetBot().GetMobs();
                var tag = m_Brain.GetBot().GetMobTag();
                foreach (var kv in mobs)
                {
                    // Mobs that are not walking mobs fail the cast and are skipped, along with
                    // dead mobs and the bot's own team.
                    var bot = kv.Value as MOBA_WalkingMob;
                    if (bot == null || bot.IsDead() || bot.mobTag == tag)
                    {
                        continue;
                    }
                
                    if ((pos - bot.GetLocalPosition()).sqrMagnitude >= ENEMY_VISION_RADIUS_2)
                    {
                        continue;
                    }

                    visible.Add(bot);

                }
            }

		
            return visible;
        }
        


        /// <summary>
        /// Linear search by distance that returns null for an empty list. Only a strictly greater
        /// distance is skipped, so a later object at equal distance replaces the earlier one.
        /// </summary>
        private BaseObject GetNearest(List<BaseObject> visible)
        {

            var localPosition = m_Brain.GetBot().GetMyLocalPosition();
            var count = visible.Count;

            if (count == 0)
            {
                return null;
            }

            if (count == 1)
            {
                return visible[0];
            }
		
            var nearestEnemy = visible[0];
            var minDist = Vector3.Distance(nearestEnemy.GetLocalPosition(), localPosition);
            for (int i = 1; i < count; i++)
            {
                var dist = Vector3.Distance(visible[i].GetLocalPosition(), localPosition);

                if (dist > minDist)
                {
                    continue;
                }

                minDist = dist;
                nearestEnemy = visible[i];
            }

            return nearestEnemy;
        }

        /// <summary>
        /// Sweeps a sphere of radius 0.7 along the direction for the direction's full length. The
        /// origin is lifted 0.7 along the manager's up axis and pulled back 0.1 along the
        /// direction, so the sphere starts slightly behind the point. A zero direction normalizes
        /// to zero and gives a zero-length cast.
        /// </summary>
        public static bool CastAgainstAllObstacles(
            Vector3 origin, 
            Vector3 direction, 
            BaseObject.MobTag tag, 
            GameManager manager)
        {
            var dir = direction.normalized;
            origin += manager.m_Transform.up * 0.7f - 0.1f * dir;
			
            return PhysicsManager.CastSphereAgainstAllObstacles(
                origin, 0.7f, dir, direction.magnitude, manager.m_Transform.position, tag);
        }

        /// <summary>
        /// Falls back to mobs only when no enemy player is visible, so a distant player is chosen
        /// over a near mob.
        /// </summary>
        public BaseObject GetNearestEnemyPrioritizePlayers()
        {
            var nearestEnemy = GetNearest(GetVisibleEnemies(true, false));
            return nearestEnemy != null ? nearestEnemy : GetNearest(GetVisibleEnemies(false, true));
        }
    
        // ReSharper disable once UnusedMember.Global
        public BaseObject GetNearestEnemy(bool onlyPlayers)
        {
            // With onlyPlayers false, players and mobs are ranked together. Squared distances give
            // the same order as real distances, and ties keep the earlier entry.
            var visible = GetVisibleEnemies(true, !onlyPlayers);
            var myPos = m_Brain.GetBot().GetMyLocalPosition();
            var count = visible.Count;

            if (count == 0)
            {
                return null;
            }

            var nearestEnemy = visible[0];
            var minDist = (nearestEnemy.GetLocalPosition() - myPos).sqrMagnitude;

            if (count <= 1)
            {
                return nearestEnemy;
            }

            for (var i = 1; i < count; i++)
            {
                var dist = (visible[i].GetLocalPosition() - myPos).sqrMagnitude;
                
                if (dist >= minDist)
                {
                    continue;
                }
                
                minDist = dist;
                nearestEnemy = visible[i];
            }
            
            return nearestEnemy;
        }
    
        /// <summary>
        /// True when a living teammate strictly within 8 units has a lower health fraction than the
        /// bot. Example: a teammate at 30 of 100 hit points is below a bot at 0.5, so the method
        /// returns true.
        /// </summary>
        public bool HasVisibleAlliesBesideWithLowerHealth()
        {
            var myPos = m_Brain.GetBot().GetMyLocalPosition();
            for (var i = 0; i < m_Teammates.Count; i++)
            {
                if (m_Teammates[0] == m_Brain.GetBot() as BaseObject || m_Teammates[i].IsDead())
                {
                    continue;
                }
            
                if ((m_Teammates[i].GetLocalPosition() - myPos).sqrMagnitude < BUF_VISION_RADIUS_2
                    && (float)m_Teammates[i].HitPoints / m_Teammates[i].MaxHitPoints < m_Brain.GetBot().GetHealth() /m_Brain.GetBot().GetMaxHealth())
                {
                    return true;
                }
            }

            return false;
        }
    
        public bool IsAllyVisible(Vector3 pos)
        {
            var myPos = m_Brain.GetBot().GetMyLocalPosition();
        
            // Uses the enemy radius with an inclusive bound, unlike the strict enemy checks.
            return (myPos - pos).sqrMagnitude <= ENEMY_VISION_RADIUS_2;
        }


        public List<GamePlayer> GetVisibleAlliesBeside()
        {
            var myPos = m_Brain.GetBot().GetMyLocalPosition();
            // Returns a new list of living teammates within 20 units, inclusive.
            return m_Teammates.FindAll(aly => aly.IsDead() == false
                                              && (aly.GetLocalPosition() - myPos).sqrMagnitude <= ENEMY_VISION_RADIUS_2);
        }

        /// <summary>
        /// radiusSqr must already be squared, for example VISION_DYING_ALLY_RADIUS_2 for 30 units.
        /// A match is a teammate that is dead but not fully dead, and the first one in list order
        /// is returned rather than the nearest.
        /// </summary>
        public GamePlayer GetVisibleDyingAlly(float radiusSqr)
        {
            var myPos = m_Brain.GetBot().GetMyLocalPosition();
        
            for (var i = 0; i < m_Teammates.Count; i++)
            {
                if (!m_Teammates[i].IsDead() || m_Teammates[i].IsDeadFully())
                {
                    continue;
                }
                if ((m_Teammates[i].GetLocalPosition() - myPos).sqrMagnitude <= radiusSqr)
                {
                    return m_Teammates[i];
                }
            }

            return null;
        }
        
        /// <summary>
        /// Returns the sensor's own list, so a caller that modifies it changes the sensor's
        /// teammate set.
        /// </summary>
        public List<GamePlayer> GetAllies()
        {
            return m_Teammates;

        }
        
     
       

    }
}
