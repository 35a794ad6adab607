/*
 * A building variant that finds its model as the first child when none is set. It caches that
 * model's capsule collider so bars can be placed above it. It also keeps an active flag, which
 * resurrection turns back on, and it leaves out the base mob-tag step.
 */
using UnityEngine;

public class MOBA_Building : BuildingBase
{
    #region variables

    public CapsuleCollider m_CapsuleCollider;
    bool m_IsActive = true;

    #endregion

    public override bool InitObject()
    {
        if (!base.InitObject())
            return false;

        // Falls back to the first child transform as the visible model.
        if (m_RealGameObject == null)
            m_RealGameObject = m_Transform.GetChild(0).gameObject;

        m_CapsuleCollider = m_RealGameObject.GetComponent<CapsuleCollider>();
        return true;
    }

    public bool IsBuildingActive()
    {
        return m_IsActive;
    }

    public void SetBuildingActive(bool active)
    {
        m_IsActive = active;
    }

    public override void CreateInfoAboveTheObject(bool namenLevel, bool bar)
    {
        CreateAllBars(namenLevel, bar);
    }

    public override float GetBarHeight()
    {
        // Bars sit one unit above the collider height; for example, height 3 gives 4.
        return m_CapsuleCollider.height + 1;
    }

    /// <summary>
    /// Left empty so that no mob tag is applied to this building.
    /// </summary>
    protected override void ApplyMobTag()
    {
    }

    public override void RessurectObject(byte percentage, bool animate = true, bool synch = true)
    {
        base.RessurectObject(percentage, animate, synch);
        // Resurrection always makes the building active again after the base logic runs.
        m_IsActive = true;
    }
    public override void ApplyBaseBuildingInfo(BuildingsInfo.BuildingInfoCommon info)
    {
        base.ApplyBaseBuildingInfo(info);
        // The building type is copied from the info after the base has applied it.
        m_BuildingType = info.m_Type;
    }
    public override void ApplyOrientation()
    {
        m_BuildPosition.ApplyRotation();
        // The rotation is computed by the build position first and then copied to the local
        // rotation.
        m_Transform.localRotation = m_BuildPosition.m_LocalRotation;
    }
}
