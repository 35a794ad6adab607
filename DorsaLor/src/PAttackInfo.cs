/*
 * Tracks one attack on a base. AddBuilding totals building weights, and the AddResource methods
 * total stealable resources. Damage to non-defense buildings grows a steal fraction, and destroyed
 * buildings add weight that drives the win progress and three stars. Stars pack into bits 1, 2 and
 * 4 for transfer and can be restored by UnpackStars.
 */
using UnityEngine;
using SimpleJSONExt;

public class PAttackInfo
{
	public string m_TargetDisplayableName;
	public Rating m_TargetRating;
	public float m_WinRating;
	public float m_LoseRating;
	public Rating m_MyRating;
	/// <summary>
	/// Static, so the count is shared by every instance.
	/// </summary>
	public static int m_ClicksCount;
	public JSONClass m_Guild;
	public int m_AllBuildingsWeight;
	public int m_NonDefenceBuildingsWeight;
	public int m_DestroyedBuildingsWeight;
	public float m_PercentageOfSteal;
	public float[] m_TotalResourcesToSteal = new float[2];
	public float[] m_TotalResources = new float[2];
	private bool m_StarMainHouse;
	private bool m_Star50Percent;
	private bool m_Star100Percent;
	public int m_StorageResources;
	/// <summary>
	/// Clears only per-attack progress; building weights and resource totals stay, so a base need
	/// not be re-added.
	/// </summary>
	public void Reset()
	{
		m_DestroyedBuildingsWeight = 0;
		m_PercentageOfSteal = 0f;
		m_StarMainHouse = (m_Star50Percent = (m_Star100Percent = false));
		m_StorageResources = 0;
	}
	public void AddBuilding(BuildingBase building)
	{
		this.m_AllBuildingsWeight += building.m_Weight;
		if (!(building is DefenseBuilding))
		{
			this.m_NonDefenceBuildingsWeight += building.m_Weight;
		}
	}
	public void AddResourceToStealFromMine(StorageType type, float amount)
	{
		// Negative amounts are clamped to zero, and types past the two array slots are ignored.
		amount = Mathf.Max(amount, 0f);
		int index = (int)type;
		if (index < this.m_TotalResourcesToSteal.Length)
		{
			this.m_TotalResourcesToSteal[index] += amount * CommonParameters.GetMineResourcesToSteal();
			this.m_TotalResources[index] += amount;
		}
	}
	public void AddResourceToStealFromStorage(StorageType type, int amount)
	{
		amount = Mathf.Max(amount, 0);
		int index = (int)type;
		if (index < this.m_TotalResourcesToSteal.Length)
		{
			float stealAmount = (float)amount * CommonParameters.GetStorageResourcesToSteal();
			this.m_TotalResourcesToSteal[index] += stealAmount;
			this.m_TotalResources[index] += (float)amount;
			this.m_StorageResources += amount;
		}
	}
	public int GetResourcesToSteal(StorageType type)
	{
		int index = (int)type;
		if (index < this.m_TotalResourcesToSteal.Length)
		{
			return (int)this.m_TotalResourcesToSteal[index];
		}
		return 0;
	}
	public void BuildingWasDamaged(BaseObject target, ElementBase spell, int damage, byte flag)
	{
		if (target is DefenseBuilding)
		{
			return;
		}
		BuildingBase buildingBase = target as BuildingBase;
		if (buildingBase != null)
		{
			// The added fraction equals (damage / MaxHP) * (weight / non-defense weight). For
			// example, a weight 2 building out of 10, with 500 HP and 250 damage, adds 250 / 5000
			// * 2 = 0.1. Damaging every non-defense building fully sums to 1.
			int totalWeightedHitPoints = buildingBase.MaxHitPoints * this.m_NonDefenceBuildingsWeight;
			if (totalWeightedHitPoints != 0)
			{
				this.m_PercentageOfSteal += (float)damage / (float)totalWeightedHitPoints * (float)buildingBase.m_Weight;
			}
		}
		GUIEventManager.OnBuildingDamage(target);
	}
	public void BuildingWasDestroyed(BaseObject mob)
	{
		BuildingBase buildingBase = mob as BuildingBase;
		if (buildingBase != null)
		{
			this.m_DestroyedBuildingsWeight += buildingBase.m_Weight;
		}
		if (mob is BuildingMainHouse)
		{
			this.m_StarMainHouse = true;
		}
		// Strictly more than half the total weight must be destroyed, so exactly 50% does not earn
		// this star.
		if (!this.m_Star50Percent && this.GetWinProgress() > 0.5f)
		{
			this.m_Star50Percent = true;
		}
		// Requires an exact match, so the star comes only when every added building is destroyed.
		if (!this.m_Star100Percent && this.m_DestroyedBuildingsWeight == this.m_AllBuildingsWeight)
		{
			this.m_Star100Percent = true;
		}
		GUIEventManager.OnBuildingDestroy(mob);
	}
	public byte PackStars()
	{
		byte stars = 0;
		if (this.m_StarMainHouse)
		{
			stars |= 1;
		}
		if (this.m_Star50Percent)
		{
			stars |= 2;
		}
		if (this.m_Star100Percent)
		{
			stars |= 4;
		}
		return stars;
	}
	public void UnpackStars(byte code)
	{
		this.m_StarMainHouse = ((code & 1) != 0);
		this.m_Star50Percent = ((code & 2) != 0);
		this.m_Star100Percent = ((code & 4) != 0);
	}
	public float GetPercentageOfMagicLeft()
	{
		float totalMagic = this.m_TotalResources[0];
		// No meaningful magic pool returns 0 rather than dividing by a near-zero total.
		if (totalMagic <= 0.1f)
		{
			return 0f;
		}
		return 1f - this.GetStolenMagic() / totalMagic;
	}
	public int GetStolenMagic()
	{
		// Slot 0 is treated as magic. For example, a steal fraction of 0.25 of 1000 stealable
		// gives 250.
		return (int)(this.m_PercentageOfSteal * this.m_TotalResourcesToSteal[0]);
	}
	public float GetWinProgress()
	{
		return (float)this.m_DestroyedBuildingsWeight / (float)this.m_AllBuildingsWeight;
	}
	public int GetStarsCount()
	{
		int count = 0;
		if (this.m_StarMainHouse)
		{
			count++;
		}
		if (this.m_Star50Percent)
		{
			count++;
		}
		if (this.m_Star100Percent)
		{
			count++;
		}
		return count;
	}
	public void CalculateDeltaRatings(Rating myRating)
	{
		this.m_MyRating = myRating;
		float otherDelta;
		// Computes this player's rating change for a win (true) and a loss (false) against the
		// target's rating; the target's delta is discarded.
		myRating.CalculateDeltaRating(this.m_TargetRating.m_R, true, out this.m_WinRating, out otherDelta, false, 1f);
		myRating.CalculateDeltaRating(this.m_TargetRating.m_R, false, out this.m_LoseRating, out otherDelta, false, 1f);
	}
}
