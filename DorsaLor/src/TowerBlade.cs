/*
 * Sets up a damage spell owned by the tower, then spins the tower about Y by deltaTime degrees
 * each tick while a target exists.
 */
using UnityEngine;

public class TowerBlade : TowerBase
{
	private SpellTowerDamage m_SpellTower;

	public override bool InitObject()
	{
		if (!base.InitObject())
		{
			return false;
		}

		m_SpellTower = new SpellTowerDamage(10, 1f);
		m_SpellTower.m_Parent = this;
		return true;
	}

	protected override void FixedUpdate2(float deltaTime)
	{
		base.FixedUpdate2(deltaTime);

		if (m_Target != null)
		{
			m_Transform.Rotate(0, deltaTime, 0);
		}
	}
}
