/*
 * Defense building that can only be placed on cells the building manager reports free for defence.
 * It draws all its bars above itself, shows no helper, and shows damage labels only when its
 * recorded creator is the game manager's player.
 */
using UnityEngine;

public class DefenseBuilding : BuildingBase
{
	public BaseObject m_ParentCreator;

	public void ChangeParentCreator ( BaseObject parent )
	{
		m_ParentCreator = parent;
	}

	public static bool IsPossitionAppropriateForConstruction ( int key , BuildingManager bManager )
	{
		return ( bManager.IsCellFreeToBuildDefence(key) );
	}

	public override bool IsPossitionAppropriate( BuildingPosition pos )
	{
		return m_MyGameManager.m_BuildingManager.IsCellFreeToBuildDefence ( pos.m_Key );
	}

	public override void CreateInfoAboveTheObject( bool namenLevel , bool bar )
	{
		CreateAllBars( namenLevel , bar );
	}

	protected override void ShowHelper ()
	{
	}

	protected override bool DoIShowDamageLabel ()
	{
		return m_MyGameManager.m_MyPlayer == m_ParentCreator;
	}
}
