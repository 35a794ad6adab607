/*
 * Fireball tower weapon that spawns a fireball effect on its spot and ties the effect's particle
 * systems to the spell cooldown. Emission stops after each shot. Update restarts it once the
 * spell's remaining time falls to 1 or less, so the effect shows again just before the next shot
 * is ready.
 */
using UnityEngine;

public class BuildingWeaponFireBall : BuildingWeapon
{
	const float StartEmitingTimeLeft = 1.0F;

	EffectSpawner m_Spawner;

	ParticleSystem[] m_Systems = null;

	bool m_Emiting = true;

	public BuildingWeaponFireBall ( DefenseBuilding parent , BuildingWeaponSpot spot ) : base( parent , spot ) 
	{
		m_Spell = new SpellFireBallTower( 25 , 4 , 0 , 10 , 1 , GetLocalPosition() );
		m_Spell.m_Parent = parent;

		m_Spawner = spot.gameObject.AddComponent<EffectSpawner>();
		m_Spawner.m_EffectName = "FireBallForTower";
		m_Spawner.m_Group = PrefabGroup.spells_common;
		m_Spawner.Spawn ();

		m_Systems = spot.GetComponentsInChildren<ParticleSystem>();
	}

	public override void CleanUp ()
	{
		ChangeEmission ( true );
		GameObject.Destroy( m_Spawner );
	}

	void ChangeEmission ( bool active )
	{
		// m_Emiting starts true, matching the freshly spawned effect, so the first Stop after a
		// shot takes effect.
		if (m_Emiting == active)
			return;

		if (active) {
			for ( int i = 0 ; i < m_Systems.Length ; i++ )
				m_Systems[i].Play( false );
		}
		else
		{
			for ( int i = 0 ; i < m_Systems.Length ; i++ )
				m_Systems[i].Stop( false );
		}

		m_Emiting = active;
	}

	protected override void Shoot ()
	{
		base.Shoot ();

		ChangeEmission ( false );
	}

	public override void Update ( float deltaTime )
	{
		base.Update ( deltaTime );

		if ( m_Spell != null && m_Spell.GetTimeLeft() <= StartEmitingTimeLeft && !m_Emiting )
			ChangeEmission ( true );
	}
}
