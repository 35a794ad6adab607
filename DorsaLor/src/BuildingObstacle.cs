/*
 * Obstacle that can't be moved, upgraded or placed anywhere. Its own game object serves as the
 * visual, and rotation and timer teardown do nothing. Selecting it only registers it with the
 * building manager, stores the state and plays the selection animation.
 */
using SimpleJSONExt;
using UnityEngine;

public class BuildingObstacle : BuildingBase
{
	public override bool CanBeMoved()
	{
		return false;
	}

	#region INIT
	public override bool InitObject()
	{
		m_RealGameObject = gameObject;

		return true;
	}

    protected override void ApplyRotation()
    {
    }
    #endregion INIT

    public override InstanceErrors CanUpgrade()
    {
        return InstanceErrors.CantUpgradeObstacle;
    }

    #region Timer
    protected override void DestroyTimer()
    {
    }
    #endregion Timer

    #region FOR INSTANCE CREATION
    public override bool IsPossitionAppropriate()
	{
		return false;
	}

	public override bool IsPossitionAppropriate(BuildingPosition pos)
	{
		return false;
	}
    #endregion FOR INSTANCE CREATION

    #region Buildings select.
    public override void SelectThisBuilding(BuildingState state)
    {
        GameManager.GetGameManager().m_BuildingManager.m_SelectedBuilding = this;
        m_BuildingState = state;
        AnimateSelection();
    }

    protected override void DeselectThisBuilding()
    {
        // Deselecting only clears the manager's selected building.
        GameManager.GetGameManager().m_BuildingManager.m_SelectedBuilding = null;
    }
    #endregion Buildings select.
}
