/*
 * A frost tower that builds a frost laser spell from its public tuning fields in PrepareSpell and
 * adds it to the available spells. It plays a child AudioSource when charging, and when it is
 * killed on the deciding side it queues its current ball for removal.
 */
using UnityEngine;

/// <summary>
/// Атакующая башня, наносящая урон.
/// </summary>
public class TowerFrostBall : TowerBase
{
	/// <summary>
	/// Copied into the spell's c_SpellExecutionDelay in PrepareSpell.
	/// </summary>
	private const float ExecutionDelay = .5f;
	private const float RaycastDefaultDelay = .5f;

	protected SpellFrostTowerLaser m_BallSpell;

	public float m_Distance = 5f;

	public float m_Slowdown = 0.3f;

	public SpellTriggerBall m_CurrentBall;

	public float m_Velocity = 5f;
	public float m_Duration = 2f;

	private AudioSource m_Source;

	private float m_RayCastDelay;

	public override bool InitObject()
	{
		if (!base.InitObject())
		{
			return false;
		}

		m_Source = GetComponentInChildren<AudioSource>();

		return true;
	}

	public void PlayChargeSound()
	{
		if (m_Source != null)
		{
			m_Source.Play();
		}
	}

	public override void KillObject(ushort killTime, bool dropItems)
	{
		base.KillObject(killTime, dropItems);

		// Only the side responsible for decisions queues removal, and only while the ball still
		// carries a spell.
		if ((m_CurrentBall != null) && (m_MyGameManager.IsResponsibleForDecisions()))
		{
			if (m_CurrentBall.GetSpell() != null)
			{
				m_MyGameManager.AddBallToBeRemoved(m_CurrentBall.gameObject, m_CurrentBall, SpellTrigger.DestroyType.Normal);
			}
		}
	}

	protected override ElementBase GetSpell()
	{
		return m_BallSpell;
	}

	public override void PrepareSpell()
	{
		base.PrepareSpell();

		// Damage comes from GetFinalDamage and the cooldown from m_Cooldown, so PrepareSpell must
		// run after the level data behind them is set.
		m_BallSpell = new SpellFrostTowerLaser(GetFinalDamage(), m_Cooldown, 0f,
			m_Velocity, 1f, m_Distance, m_Slowdown, m_Duration);
		m_BallSpell.m_Parent = this;
		m_BallSpell.m_ObjectPrefab = PrefabSpellsCommon.FrostArea;
		m_BallSpell.c_SpellExecutionDelay = ExecutionDelay;
		m_AvailableSpells.Add(m_BallSpell);
	}

	public Vector3 GetCrystalPosition()
	{
		// Three units above the tower along its own up axis, in level-local space.
		return GetLocalPosition() + m_Transform.up*3f;
	}

	protected override void ExplodeBuilding()
	{
		BuildingExplosion.ExplodeBuilding(this, 2f, 0f, true);
	}

}
