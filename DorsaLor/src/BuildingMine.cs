/*
 * Mine building that adds upgrade limits, boost purchase and placement rules on top of production
 * storage. An upgrade needs the base checks to pass and a main house to exist; a level-0 mine also
 * needs the count of its type below the cap for the manager's level. Collecting from a plain mine
 * yields nothing. A boost extends m_BoostEndTime either locally from a daily bonus or through a
 * server request whose reply sets the end time.
 */
using SimpleJSONExt;
using UnityEngine;

public class BuildingMine : BuildingProduction
{
	public override InstanceErrors CanUpgrade()
	{
		InstanceErrors error = base.CanUpgrade();
		if (error != InstanceErrors.NoError)
		{
			return error;
		}

		if (m_MyGameManager.m_BuildingManager.m_MainHouse == null)
		{
			// Without a main house, the max-amount error is returned as well.
			return InstanceErrors.MaxAmmountOfBuildingsReached;
		}

		BuildingsInfo.BuildingsRequirements buildingRequirements = BuildingsInfo.GetBuildingsRequirements(m_MyGameManager.m_BuildingManager.GetMyLevel());
		// Only a level-0 building is limited by count; the cap comes from the requirements for the
		// manager's current level.
		if (m_Level == 0 && m_MyGameManager.m_BuildingManager.m_CurrentBuildingsCount[(int)m_BuildingType] >= buildingRequirements.m_AmmountOfBuildingsAvailable[(int)m_BuildingType].m_MaxAmmount)
		{
			return InstanceErrors.MaxAmmountOfBuildingsReached;
		}

		return InstanceErrors.NoError;
	}

	#region RESOURCES PROCESSING
	public override int CollectResources()
    {
        // A plain mine yields nothing when collected; subclasses override this.
        return 0;
    }

    public JSONClass ActivateAccelerationFromDailyBonus(float scale)
    {
        if (m_Level > 0)
        {
            long curr = ServerTime.GetServerTime();
            // An expired boost restarts from now, while an active one is extended from its current
            // end.
            if (m_BoostEndTime < curr)
            {
                m_BoostEndTime = curr;
            }
            // Duration times scale is rounded to the nearest whole number, e.g. 3600 * 1.5 gives
            // 5400.
            m_BoostEndTime += (int)((DailyBonus.GetBonusBoostDuration() * scale) + 0.5f);
        }
        // No JSON is built; the change stays local.
        return null;
    }

    private void BoostCallback(BaseRequest request)
    {
        if (request.m_Status == RequestStatus.Success)
        {
            // On success, the server's boost end time replaces the local one.
            m_BoostEndTime = request.m_Responce["boost"].AsLong;
        }
    }

    public InstanceErrors ActivateAcceleration()
    {
        if (m_UnderConstruction)
        {
            return InstanceErrors.BuildingUnderConstruction;
        }
        if (GetBoostTimeLeft() > 0)
        {
            return InstanceErrors.AlreadyBoosted;
        }
        //check the price
        if (m_BoostPrice == 0)
        {
            return InstanceErrors.CantBoostThisBuilding;
        }
        if (m_MyGameManager.m_LandLord == null)
        {
            return InstanceErrors.NoLandlord;
        }

        InstanceErrors error = m_MyGameManager.m_LandLord.TryToTakeCrystals(m_BoostPrice);

        // The reply is handled in BoostCallback, while the caller receives the crystal check's
        // result.
        m_MyGameManager.m_RequestManager.BoostBuilding(m_MyGameManager.GetPlayerInfo(null).CurChar, m_InstanceId, BoostCallback);

        return error;
    }
    #endregion RESOURCES PROCESSING

    #region FOR INSTANCE CREATION

    public static bool IsPossitionAppropriateForConstruction(int key, BuildingManager bManager)
	{
		// Static check for use before an instance exists; it applies the same rule as the instance
		// overload.
		return bManager.IsCellFreeToBuildMine(key);
	}

	public override bool IsPossitionAppropriate(BuildingPosition pos)
	{
		return m_MyGameManager.m_BuildingManager.IsCellFreeToBuildMine(pos.m_Key);
	}
    #endregion FOR INSTANCE CREATION

    #region Highlight
    protected override void ShowHelper()
    {
        if (CanBeMoved())
        {
            m_MyGameManager.m_BuildingManager.ShowMineHelper();
        }
    }
    #endregion Highlight

}
