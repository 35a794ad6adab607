/*
 * A building that cannot be damaged and may be placed only where the base rules allow and the
 * building manager reports a path to the main house. On init it attaches a heal area sphere as a
 * child and registers it as a heal region. DestroyObject returns the sphere to the prefab buffer
 * before the base teardown.
 */
using UnityEngine;

public class LandingPoint : BuildingBase
{
    private PrefabBufferAdvanced.PrefabInfoAreaSpell m_HealArea;

    public override bool CanBeDamaged()
    {
        return false;
    }
    public override bool IsPossitionAppropriate(BuildingPosition pos)
    {
        if (base.IsPossitionAppropriate(pos))
        {
            // Any result other than NoError from the path check rejects the position, even when
            // the base checks passed.
            if(m_MyGameManager.m_BuildingManager.CheckPathToMainHouse(pos.m_Key)==InstanceErrors.NoError)
            {
                return true;
            }
        }
        return false;
    }

    public override void DestroyObject()
    {
        if (m_HealArea != null)
        {
            Debug.LogWarning("REMOVE HEAL");
            PrefabsBuffer.LetPrefabGo(m_HealArea.m_GameObject);
            m_HealArea = null;
        }

        base.DestroyObject();
    }

    public override bool InitObject()
    {
        if (!base.InitObject())
        {
            return false;
        }

        // The sphere is parented at the building's origin with no rotation and unit scale, so it
        // follows the building.
        PrefabBufferAdvanced.PrefabInfoAreaSpell heal = PrefabBufferAdvanced.GetInstantiatedSpellArea(PrefabSpellsCommon.HealAreaSphere);
		Transform healTrm = heal.m_Transform;
		healTrm.parent = m_Transform;
		healTrm.localPosition = Vector3.zero;
		healTrm.localRotation = Quaternion.identity;
		healTrm.localScale = Vector3.one;
		// The region goes to Team1 when IsPlanetAttack is true and to Team2 otherwise.
		m_MyGameManager.m_ZeroPlayer.CreateHealRegion(heal, m_MyGameManager.IsPlanetAttack() ? BaseObject.MobTag.Team1 : BaseObject.MobTag.Team2);
        m_HealArea = heal;
        
        return true;
    }

    protected override void PrepareBuildingForAttack()
    {
    }
}
