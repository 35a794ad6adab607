/*
 * Scene variant of the building manager for fixed levels. Gates are not made by CreateGates;
 * instead PreWallsLogic turns each gate slot into a gate building and removes the wall segments it
 * replaces. The building skin comes from the arena info for the current level name and is cached
 * after the first successful lookup. Walls are placed as scaled prefabs and sorted into per-team
 * lists, and ApplyAnythingToGates lets subclasses adjust each gate after it is built.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingManagerScene : BuildingManager
{
	/// <summary>
	/// Stays null until the arena info yields a non-empty skin; while null, the lookup is retried
	/// on each call.
	/// </summary>
	private string m_CachedSkinName;

	/// <summary>
	/// Left empty so the base gate creation is skipped.
	/// </summary>
	protected override void CreateGates(int level = 0)
	{
	}

	#region GATES

	protected virtual void ApplyAnythingToGates(BuildingGate gate)
	{

	}

	#endregion

	public override bool IsCellRoad(int key)
	{
		return m_HexGrid.m_Roads.ContainsKey(key);
	}

	public override string GetSkin(SkinType type)
	{
		switch (type)
		{
			case SkinType.Buildings:
				if (m_CachedSkinName == null)
				{
					SimpleJSONExt.JSONNode data = ArenasInfo.GetArenaInfo(m_MyGameManager.GetLevelName());
					if (data != null)
					{
						string cachedSkin = data["skin"];
						if (!string.IsNullOrEmpty(cachedSkin))
						{
							// The skin name gets a "planet/" prefix before it is passed to prefab
							// lookups.
							m_CachedSkinName = "planet/" + cachedSkin;
						}
					}
				}
				return m_CachedSkinName;

		}
		// Only building skins are resolved; every other skin type gives null.
		return null;
	}

	protected override void CreateWallsObjects()
	{
		int index = 0;
		foreach (KeyValuePair<int, WallInfo> kvp in m_WallsFromPoint)
		{
			WallInfo info = kvp.Value;

			int wallLevel = GetWallsLevel();
			Vector3 localPos = info.m_CenterPoint;
			GameObject wallObject = PrefabManager.GetBuildingPrefab(BuildingType.Wall, wallLevel, GetSkin(SkinType.Buildings));
			Transform wallTransform = wallObject.transform;
			wallTransform.SetParent(m_Walls);
			wallTransform.localPosition = localPos;
			wallTransform.localScale = new Vector3(5f, 5f, ((info.m_ToPoint - info.m_FromPoint).magnitude + 0.012f) * m_HexGrid.m_PlanetRadius);
			wallTransform.rotation = Quaternion.LookRotation(info.m_ToPoint - info.m_FromPoint, m_HexGrid.GetVectorUp(wallTransform.localPosition));

			info.m_Wall = wallObject;

			m_WallsByTeams[(int)GetTagByPosition(localPos) - 1].Add(wallObject);
			index++;
		}
	}

	#region GATES
	protected virtual void CreateGate(Vector3 pos, Quaternion rot, int key)
	{
		BuildingPosition buildingPos = new BuildingPosition(pos, rot, key);
		// Gates always use level-1 gate info.
		BuildingsInfo.BuildingInfoCommon common = BuildingsInfo.GetInfoForLevel(BuildingType.Gates, 1);

		BuildingGate gate = ConstructBuildingInPosition(common, buildingPos, m_MyGameManager.RequestInstanceId(), true) as BuildingGate;
		// Scene gates cannot be damaged and hide their HP bar; the subclass hook then runs last.
		gate.m_CanBeDamaged = false;
		gate.m_ShowHPBar = false;
		ApplyAnythingToGates(gate);
	}

	protected override void PreWallsLogic(int level)
	{
		foreach (KeyValuePair<int, WallInfo> kvp in m_HexForGates)
		{
			// The slot needs a wall ending at its from-key and a wall starting at its to-key; if
			// either is missing, it is skipped with an error.
			if (!(m_WallsToPoint.ContainsKey(kvp.Value.m_FromKey) && m_WallsFromPoint.ContainsKey(kvp.Value.m_ToKey)))
			{
				Debug.LogError("BAD Gates position");
				continue;
			}
			WallInfo ld = m_WallsToPoint[kvp.Value.m_FromKey];
			WallInfo rd = m_WallsFromPoint[kvp.Value.m_ToKey];

			// Drops both neighbouring walls and the slot's own segment from the lookups that wall
			// objects are built from.
			m_WallsFromPoint.Remove(ld.m_FromKey);
			m_WallsToPoint.Remove(ld.m_ToKey);

			m_WallsFromPoint.Remove(rd.m_FromKey);
			m_WallsToPoint.Remove(rd.m_ToKey);

			m_WallsFromPoint.Remove(kvp.Value.m_FromKey);
			m_WallsToPoint.Remove(kvp.Value.m_ToKey);

			// The gate sits midway between the outer ends of the two neighbouring walls, scaled by
			// planet radius.
			Vector3 pos = (ld.m_FromPoint + rd.m_ToPoint) * 0.5f * m_HexGrid.m_PlanetRadius;

			// The gate faces from the left wall's start toward the right wall's end.
			CreateGate(pos, Quaternion.LookRotation(rd.m_ToPoint - ld.m_FromPoint, m_HexGrid.GetVectorUp(pos)), kvp.Value.m_CellKey);
		}
	}
	#endregion


}
