/*
 * Runs a mob driven by a behaviour tree. Each frame UpdateObject ticks the assigned
 * IBehaviourTree, which steers the mob through the IActor, IMoveable and IAttacker members; these
 * keep a move target and an attack target in Optional fields and cast spells. InitObject applies
 * the neutral mob parameters, which build one spell group and read the aggro and wander ranges,
 * and then UpdateSpells turns that group into spell instances and a spell-to-distance map. The
 * range checks and spell choice read that map, so UpdateSpells must run before them. Once dead,
 * the mob sinks and is then destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorsaLor.AI;

namespace DorsaLor
{
    public sealed class BehTreeMob : GameMobBase, IActor, IMoveable, ILaneFollower, IAttacker
    {
        private const float MIN_DISTANCE_SQ = 1f;

        private const float DYING_TIME_SEC = 1.0f;
        private const float FALLING_UNDER_GROUND_TIME_SEC = 6.0f;

        private IBehaviourTree _behaviourTree;

        /// <summary>
        /// These are mutable struct fields, so Assign and Reset change the field itself; copying
        /// one into a local first would change only the copy.
        /// </summary>
        private Optional<Vector3> m_MoveTarget;
        private Optional<BaseObject> m_AttackTarget;
        private GameAIBase.MobAbility m_MobAbility;
        private float m_WanderRange;
        private float m_AggroRange;

        public int CurrentPointOnLane { get; set; }
        public int CurrentLaneIndex { get; set; }
        public BaseObject.MobTag MobTag => mobTag;
        public Vector3 Shift { get; set; }
        public IContext Context => m_MyGameManager.MobContext;

        public bool IsMovingToTarget => m_MoveTarget.IsAssigned;

        public Vector3 CurrentPosition => GetLocalPosition();

        /// <summary>
        /// When inFormation is true the per-mob Shift is added, so mobs given the same point end at
        /// different spots if their Shifts differ; IsMovingToTarget stays true until StopMove.
        /// </summary>
        public void MoveTo(Vector3 target, bool inFormation)
        {
            m_MoveTarget.Assign(target + (inFormation ? Shift : Vector3.zero));
        }

        public void StopMove()
        {
            m_MoveTarget.Reset();
        }

        private RVO.Agent m_CollisonAvoidanceAgent;

        public float ArrgoRadius => m_AggroRange;

        public float WanderDistance => m_WanderRange;

        /// <summary>
        /// True only while a target is assigned, non-null and alive; a dead target stays assigned
        /// until ResetTarget, so this turns false without clearing it.
        /// </summary>
        public bool HasTarget
        {
            get
            {
                if (m_AttackTarget.IsAssigned)
                {
                    BaseObject target;

                    if (!m_AttackTarget.TryGet(out target))
                        return false;

                    return target != null && !target.IsDead();
                }

                return false;
            }
        }
        
        public void AttackTarget(BaseObject target) => m_AttackTarget.Assign(target);

        public void ResetTarget() => m_AttackTarget.Reset();

        /// <summary>
        /// Uses the same liveness checks as HasTarget; on false the position is the zero vector.
        /// </summary>
        public bool GetTargetPosition(out Vector3 position)
        {
            BaseObject target;

            if (m_AttackTarget.TryGet(out target) && target != null && !target.IsDead())
            {
                position = target.GetLocalPosition();

                return true;
            }
            position = default(Vector3);
            
            return false;
        }

        /// <summary>
        /// Returns without effect if no target is assigned, the mob has no spell of that type, or
        /// the spell is not ready; otherwise it sends the request from the mob's position toward
        /// the target's current position.
        /// </summary>
        public void AttackTargetBySpell(SpellType spellType)
        {
            BaseObject target;
            if (!m_AttackTarget.TryGet(out target))
                return;

            var spell = GetSpellByType(spellType);
            if (spell == null || !spell.IsSpellReady())
                return;

            SendSpellRequest(spell, GetLocalPosition(), target.GetLocalPosition());
        }

        public bool IsTargetInSpellRange(SpellType spellType)
        {
            Vector2 spellDistance;
            var spell = GetSpellByType(spellType);

            Vector3 targetPosition;

            // Target range is y, min is x
            if (spell != null && m_SpellToDistanceMap.TryGetValue(spell, out spellDistance) && GetTargetPosition(out targetPosition))
            {
                Vector3 ourPosition = GetLocalPosition();
                float distanceToTarget = Vector3.Magnitude(ourPosition - targetPosition);
                
                return distanceToTarget >= spellDistance.x && distanceToTarget <= spellDistance.y;
            }

            return false;
        }
        
        /// <summary>
        /// Returns most optimal spell for the current target and returns its Type
        /// </summary>
        public SpellType FindOptimalSpellForTarget()
        {
            Vector3 targetPosition;

            if(GetTargetPosition(out targetPosition))
            {
                Vector3 ourPosition = GetLocalPosition();
                float distanceToTarget = Vector3.Magnitude(targetPosition - ourPosition);

                // Returns the first spell, in the order UpdateSpells added them, whose band
                // contains the distance, so earlier groups and spells win where bands overlap;
                // SpellType.None if none fits or there is no live target.
                foreach(var spell in m_AvailableSpells)
                {
                    Vector2 lengthDistance = m_SpellToDistanceMap[spell];

                    // Target distance is y, min distance is x
                    if(distanceToTarget >= lengthDistance.x && distanceToTarget <= lengthDistance.y)
                    {
                        return spell.m_SpellType;
                    }
                }
            }

            return SpellType.None;
        }

        public override void UpdateObject(float deltaTime)
        {
            base.UpdateObject(deltaTime);
            
            UpdateAI(deltaTime);
            UpdateMobMovement();

            // Example: a mob that died at 10 s sinks along gravity from 11 s on, scaled by
            // deltaTime each frame, and is destroyed after 16 s.
            if(IsDead())
            {
                var t = UnnyNet.m_LastRealtime;
                if(t - m_DeathTime > DYING_TIME_SEC)
                {
                    m_Transform.localPosition += m_MyGameManager.m_PhysicsManager.GetGravityForPosition(GetLocalPosition()) * (DYING_TIME_SEC * deltaTime);
                    if(t - m_DeathTime > FALLING_UNDER_GROUND_TIME_SEC)
                    {
                        DestroyObject();
                    }
                }
            }
        }
        
        private void UpdateAI(float deltaTime)
        {
            // Only the peer responsible for decisions runs the tree, and only for a live mob after
            // SetAI has been called.
            if (!IsDead() && _behaviourTree != null && m_MyGameManager.IsResponsibleForDecisions())
            {
                _behaviourTree.Update(deltaTime, this);
            }
        }

        private void UpdateMobMovement()
        {

        }

        public void SetAI(IBehaviourTree ai)
        {
            _behaviourTree = ai;
        }

        public override void KillObject(ushort killTime, bool dropItems)
        {
            base.KillObject(killTime, dropItems);
        }

        Dictionary<ElementBase, Vector2> m_SpellToDistanceMap = new Dictionary<ElementBase, Vector2>();

        /// <summary>
        /// Replaces m_MobAbility with one group built from the mob info's spell, attack range, own
        /// level, attack delay and cooldown; the spells change only once UpdateSpells runs
        /// afterwards.
        /// </summary>
        public override MobManager.MobCommonInfo ApplyNeutralMobParameters()
        {
            var mobInfo = base.ApplyNeutralMobParameters();
            
            m_MobAbility = new GameAIBase.MobAbility();
            m_MobAbility.m_MobGroups = new GameAIBase.MobAbility.GroupMob[]
                   {
                        new GameAIBase.MobAbility.GroupMob(mobInfo.m_Spell, mobInfo.m_AttackRange, m_Level, mobInfo.m_AttackDelay, mobInfo.m_Cooldown),
                   };
            
            m_AggroRange = mobInfo.m_AggroRange;
            m_WanderRange = mobInfo.m_WanderRange;
            
            return mobInfo;
        }

        public override bool InitObject()
        {
            if (!base.InitObject())
            {
                return false;
            }

            ApplyNeutralMobParameters();


            InitCollisionAvoidance(m_NormalMovementVelocity);
            UpdateSpells();
            
            return true;
        }

        void InitCollisionAvoidance(float maxSpeed)
        {
        }

        /// <summary>
        /// Clears both the available spell list and the distance map before refilling them from
        /// every group in m_MobAbility.
        /// </summary>
        void UpdateSpells()
        {
            ClearAvailableSpells();
            m_SpellToDistanceMap.Clear();

            if (m_MobAbility == null || m_MobAbility.m_MobGroups == null || m_MobAbility.m_MobGroups.Length <= 0)
                return;

            foreach(var group in m_MobAbility.m_MobGroups)
            {
                foreach (var spellData in group.m_Spells)
                {
                    // Each entry's spell comes from SpellManager by type and level and is stored
                    // back on the entry, with this mob as its parent.
                    spellData.m_Spell = SpellManager.GetSpell(spellData.m_SpellType, spellData.m_SpellLevel);
                    spellData.m_Spell.c_SpellExecutionDelay = spellData.m_SpellExecutionDelay;
                    spellData.m_Spell.m_Parent = this;

                    // A cooldown of zero or less keeps the spell's own cooldown.
                    if(spellData.m_SpellCooldown > 0)
                    {
                        spellData.m_Spell.c_CooldownSpell = spellData.m_SpellCooldown;
                    }

                    // Scaled damage is truncated: 25 damage with a scale of 1.5 becomes 37.
                    spellData.m_Spell.m_Damage = (int)(spellData.m_Spell.m_Damage * group.m_DamageScale);
                    m_AvailableSpells.Add(spellData.m_Spell);

                    // Keyed by spell instance, with x as the minimum and y as the maximum
                    // distance.
                    m_SpellToDistanceMap[spellData.m_Spell] = spellData.m_Distance;
                }
            }
        }

        /// <summary>
        /// Value-or-nothing wrapper; Reset also clears the stored value, so a dropped target is no
        /// longer referenced.
        /// </summary>
        private struct Optional<T>
        {
            private T m_Value;
            private bool m_Assigned;

            public bool IsAssigned => m_Assigned;

            public void Assign(T value)
            {
                m_Value = value;
                m_Assigned = true;
            }

            public void Reset()
            {
                m_Assigned = false;
                m_Value = default(T);
            }

            public bool TryGet(out T value)
            {
                if (m_Assigned)
                {
                    value = m_Value;
                    return true;
                }
                else
                {
                    value = default(T);
                    return false;
                }
            }
        }
    }
}
