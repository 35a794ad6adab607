/*
 * A wave spell that moves forward from the player, damages enemies in its path and adds a silence
 * debuff to each enemy it hits. The constructor reads the silence length from JSON. CreateWave
 * sets up a wave prefab instance, places it at the player, aims it toward the touch point, then
 * passes it to the game manager with this spell's duration and period.
 */
using System;
using SimpleJSONExt;
using UnityEngine;
namespace DorsaLor.Spells
{
	/// <summary>
	/// 	Electric wave.
	/// 	<para>
	/// 	   Move forward, damaged enemies on way, silence target;
	/// 	</para>
	/// </summary>
    [Serializable]
    public class SpellElectricWave : SpellWaveBase, ICloneSpell
    {
        /// <summary>
        /// A single silence debuff, created once in the constructor, is added to every enemy this
        /// spell hits.
        /// </summary>
        private DebuffSilence m_Silence;

        public  SpellElectricWave(JSONClass json, JSONClass baseJson) : base(json, baseJson)
        {
            // The "time" value is looked up using both json and baseJson and becomes the silence
            // duration.
            m_Silence = new DebuffSilence(GetValueForKey("time", json, baseJson).AsFloat);
        }

        public float GetCloneDistance()
        {
            return 0f;
        }

        protected override void ApplyParentChange()
        {
            base.ApplyParentChange();
            // Runs after the base update so the shared silence debuff points to this spell as its
            // parent.
            m_Silence.m_ParentSpell = this;
        }

        protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
        {
            // The silence is added before the base class applies its own effect and returns its
            // result.
            target.AddBuff(m_Silence);
            return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
        }

        protected override void CreateWave(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
        {
            GameManager gm = GetGameManager();
            PhysicsManager physics = gm.m_PhysicsManager;

            // The negated gravity vector serves as "up". It flattens the aim direction and is the
            // up axis for LookAt.
            Vector3 gravity = -physics.GetGravityForPosition(playerPosition);

            PrefabBufferAdvanced.PrefabInfoAreaSpellWave info = GetAppropriatePrefabInfoArea(PrefabSpellsCommon.ElectricWave, PrefabSpellsCommon.ElectricWaveEnemy) as PrefabBufferAdvanced.PrefabInfoAreaSpellWave;

            Distribution distribution = info.m_Distribution;
            // When the prefab has no distribution, its velocity, scale and physics are left unset.
            if (distribution != null)
            {
                distribution.c_Velocity = c_Velocity;
                distribution.c_Scale = c_Scale;
                distribution.m_Physics = physics;
            }

            Transform waveTransform = info.m_Transform;
            waveTransform.parent = gm.m_Spells;
            waveTransform.localPosition = playerPosition;
            waveTransform.LookAt(waveTransform.position + PhysicsManager.GetLookVectorProjection(touchPoint - playerPosition, gravity), gravity);

            gm.PrepareTriggerAreaFullMethod(creationTime, info, this, m_Duration, m_Period, false, true);
        }

        protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea(PrefabSpellsCommon type)
        {
            return PrefabBufferAdvanced.GetInstantiatedWave(type, m_Parent.GetSkinForSpells(), m_Parent);
        }

        public override string InsertParamsInLocalization(string loc, GamePlayer player)
        {
            // The [duration] placeholder is filled in before the base class fills in its own
            // parameters.
            loc = loc.Replace("[duration]", m_Silence.GetFullDuration().ToString());
            return base.InsertParamsInLocalization(loc, player);
        }
    }

}
