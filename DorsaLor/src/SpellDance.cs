/*
 * A passive star-gesture spell with no icon that adds a dancing buff to its parent when a cast is
 * confirmed.
 */
using UnityEngine;

public class SpellDance : SpellTiming, IGeneralSpell
{
	private BuffDancing m_DancingBuff;

	public SpellDance()
	{
		m_GestureType = GameGestures.GestureType.Star;
		m_ShowIcon = false;
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Passive;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		// m_DancingBuff is created only here, so the parent must be set before
		// CreateSpellFromServer adds the buff.
		m_DancingBuff = new BuffDancing();
		m_DancingBuff.m_ParentSpell = this;
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		m_ActiveBuff = m_Parent.AddBuff(m_DancingBuff);
		return true;
	}
}
