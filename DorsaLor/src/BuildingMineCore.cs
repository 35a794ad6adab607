/*
 * Core mine that never rotates or upgrades, is placed only on pentagon positions and marks the
 * ring of cells around it as mine cells. Its production and storage bonuses come from guild
 * bonuses for the landlord's guild level, using level 0 without a guild. Collecting gathers magic
 * through the building manager, and selecting it on the player's own planet collects at once. The
 * shield shows while magic isn't full and this core or any mine holds resources.
 */
using UnityEngine;
using SimpleJSONExt;
using Facebook.Unity;

public class BuildingMineCore : BuildingMine
{
	public override bool CanRotate()
	{
		return false;
	}

	public override float GetBonusProductionRate()
	{
        if (m_MyGameManager != null && m_MyGameManager.m_LandLord != null)
        {
            // With no guild, the bonus is taken for guild level 0.
            return CommonParameters.GetGuildsInfo().GetBonusesInfo().GetSummaryBonus(CommonParameters.GuildsInfo.GuildBonusesInfo.GuildBonusInfo.GuildBonus.CoreMiningSpeed, m_MyGameManager.m_LandLord.Guild != null ? m_MyGameManager.m_LandLord.Guild.GetLevel() : 0);
        }

        return 0;
	}

	protected override int GetBonusStorageCapacity()
	{
        if (m_MyGameManager != null && m_MyGameManager.m_LandLord != null)
        {
		    return CommonParameters.GetGuildsInfo().GetBonusesInfo().GetSummaryBonus(CommonParameters.GuildsInfo.GuildBonusesInfo.GuildBonusInfo.GuildBonus.CoreStorageSize, m_MyGameManager.m_LandLord.Guild != null ? m_MyGameManager.m_LandLord.Guild.GetLevel() : 0);
        }
        return 0;
    }

	public override InstanceErrors CanUpgrade()
	{
		return InstanceErrors.MaxLevelReached;
	}

	public override void MarkCells(BuildingPosition pos)
	{
		base.MarkCells(pos);
		// Besides its own cells, the ring around the position is marked as mine cells; FreeCells
		// releases the same ring.
		MarkCellsAround(pos, BuildingManager.c_CellMine);
	}

	public override void FreeCells(BuildingPosition pos)
	{
		base.FreeCells(pos);
		FreeCellsAround(pos, BuildingManager.c_CellMine);
	}

	public override bool IsPossitionAppropriate(BuildingPosition pos)
	{
		return IsPossitionAppropriateAndPentagon(pos);
	}

    #region RESOURCES PROCESSING
    public override int CollectResources()
    {
		if (m_UnderConstruction)
		{
			return 0;
		}
        // Collection goes through the building manager instead of this core's own storage.
        int result = m_MyGameManager.m_BuildingManager.CollectMagicResources();
        if (result > 0)
        {
            PlanetAmbientSounds.PlayCollectMagic();
            GUIEventManager.OnResourceCollect();
        }
        return result;
    }
	#endregion  RESOURCES PROCESSING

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

	#region SHIELD
	public override bool isShowShield()
	{
		if (m_MyGameManager.m_LandLord == null)
		{
			return false;
		}

		// Full magic hides the shield even if mines hold resources.
		if (m_MyGameManager.m_LandLord.isMagicFull())
		{
			return false;
		}

		if (HasResources())
		{
			return true;
		}

		// Any mine holding resources also shows the shield.
		for (int i = 0, count = m_MyGameManager.m_BuildingManager.m_Mines.Count; i < count; i++)
		{
			if (m_MyGameManager.m_BuildingManager.m_Mines[i].HasResources())
			{
				return true;
			}
		}

		return false;
	}

    #endregion SHIELD
}
