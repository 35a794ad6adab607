/*
 * Production building that yields crystals and collects them when selected on the player's own
 * planet.
 */
using SimpleJSONExt;

public class BuildingPVP : BuildingProduction
{
    public override PriceType GetResourceType()
    {
        return PriceType.Crystals;
    }

    #region Buildings select.
    public override void SelectThisBuilding(BuildingState state)
    {
        base.SelectThisBuilding(state);
        if (m_MyGameManager.IsOnMyPlanet())
        {
            CollectResources();
        }
    }
    #endregion Buildings select.
}
