/*
 * Places a rocket end station on its hex, turns it to face the incoming track, and passes launch
 * and explosion calls to its animation while recording which team fired. InitStation finds the
 * path ending at this key and looks toward that path's second-to-last cell. m_MiddlePoint is the
 * apex of the arc, 20 units up and halfway along local z.
 */
using UnityEngine;
using System.Collections.Generic;

public class Train_StationFinish : ArenaObject
{
    public Train_StationFinishAnimation m_Animation;
    private Vector3 m_MiddlePoint;
	public BaseObject.MobTag m_CurrTeam;
	public int m_Key;
    public void PrepareAnimationToLaunchRocket(Vector3 point, float time, BaseObject.MobTag teamOwner)
    {
        // The target is lifted 5 units along the station's up axis above the given point.
        m_Animation.PrepareAnimationToLaunchRocket(m_MiddlePoint, point + m_Transform.up * 5f, time, teamOwner);
		m_CurrTeam = teamOwner;
		// The team change is pushed to the GUI map so the marker updates.
		GUIEventManager.OnArenaMapObjectChg(this);
	}

    public void ExplodeRocket()
    {
        m_Animation.ExplodeRocket();
		m_CurrTeam = BaseObject.MobTag.None;
		GUIEventManager.OnArenaMapObjectChg(this);
	}

	protected override void ApplyNormalLayer()
	{
	}

	public void InitStation(HexGridSphereWithSkirts hexGrid, int key, BuildingManager bManager)
	{
		m_Key = key;
		m_Transform.parent = bManager.m_Transform;
		m_Transform.localPosition = bManager.GetPosition(key);
		byte lay = 0;
		m_Transform.localRotation = bManager.GetRotation(key, ref lay);
		for (int i = 0; i < hexGrid.m_AllPaths.Count; i++)
		{
			List<int> path = hexGrid.m_AllPaths[i].m_Path;
			if (path[path.Count - 1] == key)
			{
				Vector3 vec = bManager.GetPosition(path[path.Count - 2]) - m_Transform.localPosition;
				m_Transform.LookAt(m_Transform.localPosition + vec, m_Transform.up);
				break;
			}
		}
		bManager.AddFlagToCells(key, BuildingManager.c_CellBuilding);
        m_Animation = GetComponentInChildren<Train_StationFinishAnimation>();
        m_MiddlePoint = new Vector3(0, 20f, m_Transform.localPosition.z / 2);
    }
}
