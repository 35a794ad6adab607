/*
 * Handles wall and gate buildings. They report that they cannot be moved or rotated. Orientation,
 * rotation, cell marking, attack preparation, overhead info and selection are empty overrides.
 * Explosion goes through BuildingExplosion with fixed arguments.
 */
using UnityEngine;

//код используется как для обычных стен, так и для ворот.
public class BuildingWall : DefenseBuilding
{
	public override bool CanBeMoved()
	{
		return false;
	}

	public override bool CanRotate()
	{
		return false;
	}

	public override void ApplyOrientation()
	{
	}

	protected override void ApplyRotation()
	{
	}

	public override void MarkCells(BuildingPosition pos)
	{
	}

	public override void FreeCells(BuildingPosition pos)
	{
	}

	protected override void PrepareBuildingForAttack()
	{
	}

	public override void CreateInfoAboveTheObject(bool namenLevel, bool bar)
	{

	}
	public override void SelectThisBuilding(BaseObject.BuildingState state)
	{
	}

	protected override void ExplodeBuilding()
	{
		BuildingExplosion.ExplodeBuilding(this, 0f, 1f, false);
	}
}
