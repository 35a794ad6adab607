/*
 * Bot-driven mob that answers the IBot queries its AI makes (health, position, buffs, spells,
 * cooldowns, arena mode). Most answers come from its own base-class members or from the game
 * manager and its arena and building managers. Each UpdateObject lets the brain tick and turn its
 * result into m_MoveVector, then always runs the base update. SetExternalControl turns this off:
 * the brain is skipped and IsPaused ignores game and mob pauses. DestroyObject tears down the base
 * object first and then clears the brain.
 */
using System.Collections;
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.ArenaLogic;
using DorsaLor.Mobs.Welrora.Messages;
using DorsaLor.Mobs.Welrora.Sensor;
using UnityEngine;

namespace DorsaLor.Mobs.Welrora
{
    public class AIMobBase : GameAIBaseBot, IBot
    {
		/// <summary>
		/// Decision maker for this mob. UpdateObject does no AI work while it is null, and players
		/// reach it through WaitPlayerInit.
		/// </summary>
		protected DorsaLor.Mobs.Welrora.Sensor.IBrain m_Brain;

        protected override void Start()
        {
            base.Start();
        }

        public InstanceErrors CanITakeItem(ItemNewSlot slot)
        {
            return CanTakeItem(slot);
        }

        public void SendEmoji(byte id)
        {
        }

        public float GetRating()
        {
            // Fixed value: every bot of this class reports a rating of 1500.
            return 1500f;
        }

        public override void DestroyObject()
        {
            base.DestroyObject();
            // The brain is cleared only after the base teardown has run.
            m_Brain.Clear();
        }

        public string GetBotId()
        {
            return m_CharacterId;
        }

        public bool IsTutorial()
        {
            return false;
        }

        public float GetComfortableDistanceFromTarget()
        {
            return 1f;
        }

        public Dictionary<ushort, GameMobBase> GetMobs()
        {
            return m_MyGameManager.GetMobs();
        }

        public BotMessageManager GetMessageManager()
        {
            return m_MyGameManager.m_ArenaManager.GetBotMessageManager();
        }

        public Dictionary<ushort, BuildingBase> GetAllBuildings()
        {
            return m_MyGameManager.m_BuildingManager.GetAllBuildings();
        }

        public List<ArenaTrampoline> GetTrampolines()
        {
            // Trampolines exist only on hex arenas. Any other arena manager type yields null
            // rather than an empty list, so callers must check for null.
            var hexManager = m_MyGameManager.m_ArenaManager as ArenaManagerHex;
            if (hexManager != null)
            {
                return hexManager.GetTrampolines();
            }
            return null;
        }

        /// <summary>
        /// Polls on a shared short wait object until the player's avatar exists, then hands the
        /// player to the brain. The brain is therefore only given players that already have an
        /// avatar.
        /// </summary>
        IEnumerator WaitPlayerInit(PlayersInfo player)
        {
            while (player.avatar == null)
            {
                yield return PrefabManager.Coroutine_WaitForSeconds01;
            }
            m_Brain.AddPlayer(player);
        }

        public float GetHealth()
        {
            return HitPoints;
        }

        public float GetMyCurrentVelocity()
        {
            return GetCurrentVelocity();
        }

        public float GetMaxHealth()
        {
            return MaxHitPoints;
        }

        public int GetLayer()
        {
            return gameObject.layer;
        }

        public List<MapBuff> GetMapBuffs() 
        {
            // Never returns null: a missing arena buff list becomes a new empty list, so callers
            // can iterate without a check.
            return m_MyGameManager.m_ArenaManager.GetMapBuffs() ?? new List<MapBuff>();
        }
        
        public List<BuffBase> GetMyBuffs()
        {
            // Returns the mob's own list reference, so anything a caller adds or removes changes
            // the mob's buffs.
            return m_MobBuffs;
        }

        public ArenaMode GetArenaType()
        {
            return m_MyGameManager.m_ArenaManager.m_ArenaMode;
        }

        public string GetArenaName()
        {
            return m_MyGameManager.GetLevelName();
        }

        public GameManager GetGameManager()
        {
            return m_MyGameManager;
        }

        public float GetGlobalCooldown()
        {
            return m_GlobalCooldown;
        }

        public float GetCurrentCooldown()
        {
            return m_CurrentCooldown;
        }

        public bool CanIMove()
        {
            return CanMove();
        }

        public bool CanIUseAbility()
        {
            return CanUseAbility(0);
        }

        public AIMesh GetAIMesh()
        {
            return m_MyGameManager.m_AIMesh;
        }

        public MobTag GetMobTag()
        {
            return mobTag;
        }

        public Transform GetTransform()
        {
            return m_Transform;
        }

        public Vector3 GetMyPosition()
        {
            return GetPosition();
        }

        public Vector3 GetMyLocalPosition()
        {
            return GetLocalPosition();
        }

        public List<ElementBase> GetSpells()
        {
            return m_AvailableSpells;
        }

        public HeroType GetHeroType()
        {
            return m_HeroType;
        }

        public bool IsMeDead()
        {
            return IsDead();
        }

        private Vector3 GetSmoothMovement(Vector3 direction)
        {
            if (m_MoveVector == Vector3.zero)
            {
                return direction;
            }

            var angle = Vector3.Angle(direction, m_MoveVector);
            Debug.LogError("angle: " + angle);
            if (angle < 15 || angle > 90)
            {
                return direction;
            }

            var sign = direction.y < m_MoveVector.y ? -1 : 1;

            return Quaternion.Euler(0, sign * (angle - 5), 0) * direction;
        }

        /// <summary>
        /// When true, the brain stops driving movement, and pauses of the game or of mobs no longer
        /// stop this mob.
        /// </summary>
        private bool m_ExternalControl = false;

        public void SetExternalControl(bool externalControl)
        {
            m_ExternalControl = externalControl;
        }

        public override bool IsPaused()
        {
            // Example: with the game paused and m_ExternalControl false this gives true; the same
            // pause with external control gives false.
            return (m_MyGameManager.m_Paused || m_MyGameManager.m_PausedMobs) && !m_ExternalControl;
        }

        public override void UpdateObject(float deltaTime)
        {
            // The brain runs only when no external controller has the mob, commands can be applied
            // and the player is not locked. Otherwise m_MoveVector keeps whatever was last set.
            if (!m_ExternalControl && CanApplyCommands() && !m_LockPlayer)
            {
                if (m_Brain != null)
                {
                    // Ticked before ShouldStop and GetResultMoveVector are read, so both reflect
                    // this frame's decision.
                    m_Brain.FixedUpdateObject(deltaTime);

                    // If movement is blocked, the previous m_MoveVector is left untouched rather
                    // than zeroed.
                    if (CanMove())
                    {
                        if (!m_Brain.ShouldStop())
                        {
                            // Only the brain's direction matters: the vector is normalized and
                            // scaled to the current velocity. A brain result of (3,0,4) at
                            // velocity 5 becomes (0.6,0,0.8)*5 = (3,0,4) before projection against
                            // the mob's up axis, and a zero result stays zero.
                            m_MoveVector = PhysicsManager.GetLookVectorProjection(m_Brain.GetResultMoveVector().normalized * GetCurrentVelocity(), m_Transform.up);
                        }
                        else
                        {
                            m_MoveVector = Vector3.zero;
                        }
                    }
                }
            }
            
            // The base update runs every frame, including while the brain is skipped or the mob is
            // externally controlled.
            base.UpdateObject(deltaTime);
        }
        
    }
}
