/*
 * A trap that hits repeatedly. Each synchronized activation raises the spikes, counts a hit and
 * resets the timer. UpdateTrap hides the spikes after Time. Once Period has passed since
 * activation, the deciding side re-triggers the trap until MaxHitsCount hits have been made.
 */
using UnityEngine;

using SimpleJSONExt;

public class TrapSpikes : TrapBuilding
{
	// creates simple big area attack
	private int		MaxHitsCount;
	private float	Time;
	private float	Period;

	private int		m_CurrentHit;

	private float	m_CurrentTime;

	private bool	m_ShowingSpikes;
	private bool	m_Working;

	public TrapSpikes()
	{
	}

	protected override void PrepareTrapSpell(BuildingsInfo.BuildingInfoTrapBase info)
	{
		m_Spell			= new SpellAttackMobsInArea(info.m_Damage, 0, 0);
		base.PrepareTrapSpell(info);

		// Hit count, show time and period come from the spikes-specific level data.
		var trapInfo	= info as BuildingsInfo.BuildingInfoTrapSpikesBase;

		MaxHitsCount	= trapInfo.m_HitsCount;
		Time			= trapInfo.m_Time;
		Period			= trapInfo.m_Period;
	}

	public override void RessurectObject(byte percentage, bool animate = true, bool synch = true)
	{
		base.RessurectObject(percentage, animate, synch);

		m_CurrentHit	= 0;
		m_CurrentTime	= 0;
		m_ShowingSpikes	= false;
		m_Working		= false;
	}

	protected override SpellType GetSpellType()
	{
		return SpellType.Trap_Spikes;
	}

	protected override void TrapWasSynchronized()
	{
		base.TrapWasSynchronized();

		m_ShowingSpikes = true;
		++m_CurrentHit;
		m_CurrentTime	= 0;

		m_Working		= true;
	}

	protected override	void UpdateTrap(float deltaTime)
	{
		base.UpdateTrap(deltaTime);

		if (!m_Working)
		{
			return;
		}

		m_CurrentTime	+= deltaTime;
		if (m_ShowingSpikes)
		{
			if (m_CurrentTime > Time)
			{
				m_ShowingSpikes		= false;
				m_Info.HideVisual();
			}
		}
		else
		{
			if (m_CurrentTime > Period)
			{
				// Example: MaxHitsCount 3, Time 1 and Period 2 give activations at roughly 0, 2
				// and 4 seconds. The timer is not reset on hiding, so Period counts from
				// activation.
				if (m_CurrentHit >= MaxHitsCount)
				{
					m_Working		= false;
				}
				else
				{
					if (m_MyGameManager.IsResponsibleForDecisions())
					{
						SyncActivateTrap();
					}
				}
			}
		}
	}
}
