/*
 * Permanent buff with no icon that lets its parent move as a spirit on every update. In an arena
 * or dungeon, when the parent is the locally controlled object, adding it shows the death angels
 * and removing it hides the angels.
 */
using UnityEngine;

public class BuffSpirit : BuffBase {
	public BuffSpirit(BaseObject parent)	
	{
		// The parent is assigned here because AddBuff and UpdateBuff read it directly.
		m_Parent = parent;
		SetDuration(float.PositiveInfinity);
		m_ShowIcon = false;
	}

	public override void AddBuff (System.Collections.Generic.List<BuffBase> buffList)
	{
		base.AddBuff (buffList);

		if (m_Parent.m_MyGameManager.IsArenaOrDungeon () && m_Parent.HasControls ()) 
		{
			GetGameManager().SetDeathAngelsVisible();
		}
	}

	public override void RemoveBuff (System.Collections.Generic.List<BuffBase> buffList)
	{
		base.RemoveBuff (buffList);

		if (m_Parent.m_MyGameManager.IsArenaOrDungeon () && m_Parent.HasControls ()) 
		{
			GetGameManager().SetAngelsVisible(false);
		}
	}

	public override void UpdateBuff (float deltaTime)
	{
		m_Parent.AllowToMoveAsSpirit ();
	}
}
