/*
 * Tower that fires a SpellFireBall built from the scaled damage, the cooldown and m_Velocity. Its
 * child particle systems act as a readiness cue: they stop when the spell is used and start again
 * once the spell reports at most StartEmitingTimeLeft (1 second) left, or when the tower is
 * resurrected.
 */
using SimpleJSONExt;
using UnityEngine;

public class TowerBallBase : TowerBase
{
	public float m_Velocity = 10.0f;
	
	protected SpellFireBall m_BallSpell;

	public override void PrepareSpell()
	{
		base.PrepareSpell();

		// Rebuilt on every PrepareSpell call, so the damage reflects the current GetFinalDamage
		// value.
		m_BallSpell = new SpellFireBall(GetFinalDamage(), m_Cooldown, 0.0f, m_Velocity, 1.0f);
		m_BallSpell.m_Parent = this;
		m_AvailableSpells.Add(m_BallSpell);
	}

	protected override ElementBase GetSpell()
	{
		return m_BallSpell;
	}
	
	protected override void UpdateBuildingVisualByLevel()
	{
		base.UpdateBuildingVisualByLevel();
		
		SaveMaterial();
	}

	public override void RessurectObject(byte percentage, bool animate = true, bool synch = true)
	{
		base.RessurectObject(percentage, animate, synch);

		ChangeEmission(true);
	}

	private void SaveMaterial()
	{
		// Collected at Start and again after each level visual update, so the list matches the
		// current children.
		m_Systems = GetComponentsInChildren<ParticleSystem>();
	}

	protected override void Start()
	{
		base.Start();
		
		SaveMaterial();
	}

	private bool m_Emiting = true;

	private void ChangeEmission(bool active)
	{
		if (m_Systems != null)
		{
			if (active)
			{
				for (int i = 0; i < m_Systems.Length; ++i)
				{
					if (m_Systems[i] != null)
						m_Systems[i].Play(false);
				}
			}
			else
			{
				for (int i = 0; i < m_Systems.Length; ++i)
				{
					if (m_Systems[i] != null)
						m_Systems[i].Stop(false);
				}
			}
			m_Emiting = active;
		}
	}

	private void Update()
	{
		if (m_BallSpell != null && m_BallSpell.GetTimeLeft() <= StartEmitingTimeLeft && !m_Emiting)
		{
			ChangeEmission(true);
		}
	}

	private const float StartEmitingTimeLeft = 1.0f;

	public override void SpellWasUsed(ElementBase spell)
	{
		base.SpellWasUsed(spell);

		ChangeEmission(false);
	}

	private ParticleSystem[] m_Systems;
}
