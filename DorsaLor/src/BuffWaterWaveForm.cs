/*
 * Fast movement that, when added, spawns a wave area spell at the start point facing toward the
 * end point. The wave travels at the charge speed and lasts as a trigger area for the buff's
 * remaining duration. StopCharging also ends the monk wave-form animation and retires the wave,
 * through its area visual when present or otherwise by returning it to the pool.
 */
using UnityEngine;

public class BuffWaterWaveForm : BuffFastMovement {

	private const float c_Scale = 3;
	
	private PrefabBufferAdvanced.PrefabInfoAreaSpellWave m_WaveGameObject;

	public BuffWaterWaveForm(float duration) : base(duration) {	}

	public override void StopCharging ()
	{
		// The guard means only a stop during charging does anything, so a repeated call does not
		// release the wave twice.
		if (m_Charging)
		{
			base.StopCharging ();

			GameMobBase mob = m_Parent as GameMobBase;
			if (mob != null)
			{
				MonkAnimation script = mob.m_MobAnimation as MonkAnimation;
				if (script != null)
				{
					script.StopWaveForm();
				}
			}

			if (m_WaveGameObject != null)
			{
				if (m_WaveGameObject.m_AreaVisual != null)
				{
					m_WaveGameObject.m_AreaVisual.PrepareToDestroy();
				}
				else
				{
					PrefabsBuffer.LetPrefabGo(m_WaveGameObject.m_GameObject);
				}
			}
		}
	}

	protected override BuffFastMovement AddBuffMethod (BaseObject target)
	{
		// The wave is built before the base adds the buff, from m_StartPoint and m_EndPoint, which
		// must already be set.
		CreateWave (m_StartPoint, m_EndPoint);

		return base.AddBuffMethod (target);
	}

	/// <summary>
	/// Supplies the pooled wave variant with the parent's spell skin. GetAppropriatePrefabInfoArea
	/// picks its friend or enemy type through this.
	/// </summary>
	protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea (PrefabSpellsCommon type)
	{
		return PrefabBufferAdvanced.GetInstantiatedWave (type, m_Parent.GetSkinForSpells (), m_Parent);
	}

	private void CreateWave (Vector3 playerPosition, Vector3 touchPoint) 
	{
		GameManager mgr = GetGameManager ();
		
		PhysicsManager physics = mgr.m_PhysicsManager;
		// Gravity is sampled at the midpoint of the path and negated, then serves as the up vector
		// when orienting the wave.
		Vector3 gravity = - physics.GetGravityForPosition((playerPosition + touchPoint)/2);
		
		PrefabBufferAdvanced.PrefabInfoAreaSpellWave waveToCreate = GetAppropriatePrefabInfoArea(PrefabSpellsCommon.WaterWaveForm, PrefabSpellsCommon.WaterWaveFormEnemy) as PrefabBufferAdvanced.PrefabInfoAreaSpellWave;
		
		FlatDistributionXZ script = waveToCreate.m_Distribution as FlatDistributionXZ;
		
		if (script != null) 
		{
			// The distribution moves at the same speed as the charge, so the wave keeps pace with
			// the holder.
			script.c_Velocity = m_ChargeSpeed;
			script.c_Scale = c_Scale;
			script.SetScaleZ (1.5f);
			script.m_Physics = physics;
		}
		
		Transform t = waveToCreate.m_Transform;
		t.parent = mgr.m_Spells;
		t.localPosition = playerPosition;
		t.LookAt (waveToCreate.m_Transform.position + PhysicsManager.GetLookVectorProjection (touchPoint - playerPosition, gravity), gravity);
		
		m_WaveGameObject = waveToCreate;

		// The trigger area lasts for the buff's duration as it stands when the wave is created.
		mgr.PrepareTriggerArea(waveToCreate, m_ParentSpell, GetDuration());

		PrefabWasInstantiatedForSpell(waveToCreate.m_GameObject, true);
	}
}
