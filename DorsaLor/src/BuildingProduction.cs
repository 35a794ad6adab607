/*
 * Production storage that fills at an hourly rate plus any bonus, advancing each fixed tick up to
 * capacity plus bonus capacity. Loading from the server sets the last update and boost times.
 * During a planet attack, it also reports the magic held for stealing. Collecting takes the
 * whole-number part of the stored amount, credits the landlord with magic or crystals, and
 * notifies the server and events.
 */
using UnityEngine;
using SimpleJSONExt;

public class BuildingProduction : BuildingStorage
{
    public float m_ProductionRate;

    public int m_BoostPrice;
    public long m_BoostEndTime;
    /// <summary>
    /// Resources count only above this fraction of capacity, e.g. over 10 for a capacity of 100.
    /// </summary>
    private static float m_Value = 0.1f;

    public virtual PriceType GetResourceType()
    {
        return PriceType.Magic;
    }

    public int GetTimeTillFull()
    {
        if (m_StorageCapacity == 0)
        {
            return 0;
        }

        // Seconds until full: remaining space over the hourly rate, times 3600; e.g. 50 left at
        // 100 per hour gives 1800.
        return (int)((m_StorageCapacity - m_StorageResources) / (m_ProductionRate + GetBonusProductionRate()) * 3600);
    }

    private float GetCurrentResourcesForServer()
    {
        // Stored amount plus the truncated gain since the last update, with elapsed seconds
        // divided by 3600, clamped between 0 and capacity.
        return Mathf.Clamp(m_StorageResources + (int)((ServerTime.GetServerTime() - m_LastUpdateTime) * (m_ProductionRate + GetBonusProductionRate()) / 3600), 0, m_StorageCapacity);
    }

    public int GetBoostTimeLeft()
    {
        // Goes negative once the boost has ended.
        return (int)(m_BoostEndTime - ServerTime.GetServerTime());
    }

    #region INFO_UPDATE
    public override void LoadInfoFromServer(JSONNode json)
    {
        // While under construction, the last update time is left unchanged.
        if (!m_UnderConstruction)
        {
            m_LastUpdateTime = json["update"].AsLong;
        }
        m_BoostEndTime = json["boost"].AsLong;
        base.LoadInfoFromServer(json);
        if (m_MyGameManager.IsPlanetAttack() && !m_UnderConstruction && GetResourceType() == PriceType.Magic)
        {
            m_MyGameManager.m_BuildingManager.m_AttackInfo.AddResourceToStealFromMine(StorageType.Magic, GetCurrentResourcesForServer());
        }
    }
    #endregion INFO_UPDATE

    protected override void FixedUpdate2(float deltaTime)
    {
        base.FixedUpdate2(deltaTime);
        // The hourly rate is applied per second, e.g. 36 per hour over 10 seconds adds 0.1.
        m_StorageResources = Mathf.Min(m_StorageResources + ((deltaTime * (m_ProductionRate + GetBonusProductionRate())) / 3600), m_StorageCapacity + GetBonusStorageCapacity());
    }

    public virtual float GetBonusProductionRate()
    {
        return 0;
    }

    #region SHIELD

    public override bool isShowShield()
    {
        return false;
    }

    #endregion SHIELD

    #region RESOURCES PROCESSING
    public bool HasResources()
    {
        return m_Level > 0 && m_StorageResources > (m_Value * m_StorageCapacity) && !m_UnderConstruction;
    }

    public virtual int CollectResources()
    {
		if (m_UnderConstruction)
		{
			return 0;
		}
		// Only the integer part is collected, so the fraction stays stored.
		int result = (int)m_StorageResources;
        if (result > 0)
        {
            m_StorageResources -= result;
            //Add magic
            PlanetAmbientSounds.PlayCollectMagic();
            GUIEventManager.OnResourceCollect();
            switch (GetResourceType())
            {
                case PriceType.Magic: m_MyGameManager.m_LandLord.AddMagic(result); break;
                case PriceType.Crystals: m_MyGameManager.m_LandLord.AddCrystals(result); break;
            }
            m_MyGameManager.m_RequestManager.CollectResources(this);
            EventManager.OnCollectMagic(m_MyGameManager.m_LandLord, result);
        }
        return result;
    }
    #endregion RESOURCES PROCESSING

    
}
