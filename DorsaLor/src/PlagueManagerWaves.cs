/*
 * Spreads plague across the hex-grid planet as separate fronts. StartInfection seeds
 * Wave_PlaguesCount fronts on free cells. Each SearchForNextInProgress turn moves candidate cells
 * into progress, and ChangeInProgressToInfected infects them and adds their expandable neighbours
 * as candidates. When a front reaches cells claimed by another front, the two merge.
 * m_ActivatedCells maps each seeded or candidate cell to its front. Both counts stay 0 until
 * PreparePlague reads them.
 */
using System;
using System.Collections.Generic;
using SimpleJSONExt;
using UnityEngine;

public class PlagueManagerWaves : PlagueManager
{
	private int Wave_CellsCount;
	private int Wave_PlaguesCount;
	
	private List<Plague> m_Plagues = new List<Plague>();
	private Dictionary<int, Plague> m_ActivatedCells = new Dictionary<int, Plague>();
	
	/// <summary>
	/// One infection front: infected cells, cells to infect next, and two candidate pools. m_Weight
	/// counts the fronts merged into it and multiplies its growth.
	/// </summary>
	private class Plague
	{
		public List<HexGridSphereWithSkirts.PointInfoSkirt> m_InfectedCells = new List<HexGridSphereWithSkirts.PointInfoSkirt>();
		public List<HexGridSphereWithSkirts.PointInfoSkirt> m_InProgressCells = new List<HexGridSphereWithSkirts.PointInfoSkirt>();
		public List<HexGridSphereWithSkirts.PointInfoSkirt> m_AvailableCellsLowPriority = new List<HexGridSphereWithSkirts.PointInfoSkirt>();
		public List<HexGridSphereWithSkirts.PointInfoSkirt> m_AvailableCellsHighPriority = new List<HexGridSphereWithSkirts.PointInfoSkirt>();

		public int m_Weight = 1;

		/// <summary>
		/// Empties this front into pl; the caller must re-point the m_ActivatedCells entries and
		/// drop this front from m_Plagues.
		/// </summary>
		public void TransferToPlague(Plague pl)
		{
			pl.m_InfectedCells.AddRange(m_InfectedCells);
			pl.m_InProgressCells.AddRange(m_InProgressCells);
			pl.m_AvailableCellsLowPriority.AddRange(m_AvailableCellsLowPriority);
			pl.m_AvailableCellsHighPriority.AddRange(m_AvailableCellsHighPriority);
			m_InfectedCells.Clear();
			m_InProgressCells.Clear();
			m_AvailableCellsLowPriority.Clear();
			m_AvailableCellsHighPriority.Clear();
			pl.m_Weight += m_Weight;
		}
	}
	
	protected override JSONNode PreparePlague()
	{
		JSONNode plagueJSON = base.PreparePlague();
		Wave_CellsCount = plagueJSON["count"].AsInt;
		Wave_PlaguesCount = plagueJSON["s"].AsInt;
		return plagueJSON;
	}
	
	
	
	GameObject PlacePrefab2(PrefabArenaStuff type, HexGridSphereWithSkirts.PointInfoSkirt sk)
	{
		// The prefab sits 1.5 units above the planet radius along the cell normal and is scaled by
		// the cell's sphere scale times the planet diameter.
		var childRadius = m_MyGameManager.m_BuildingManager.m_HexGrid.m_PlanetRadius;

		float childHalfHeight = childRadius + 1.5f;

		var obj = PrefabManager.GetInstantiatedPrefab(type);
		var trm = obj.transform;
		trm.localScale = Vector3.one * BuildingManager.GetSphereScale(sk) * childRadius * 2f;
		trm.localPosition = sk.m_NormalPoint * childHalfHeight;
		trm.up = sk.m_NormalPoint;
		return obj;
	}
	
	// creating of new cells
	private void AddInProgressCell(Plague pl, HexGridSphereWithSkirts.PointInfoSkirt sk)
	{
		pl.m_InProgressCells.Add(sk);
		m_NewInProgressCellsToSend.Add(sk.m_MyKey);
		AddInProgressZone(sk.m_MyKey);
	}
	
	private void AddInfectedCell(Plague pl, HexGridSphereWithSkirts.PointInfoSkirt sk)
	{
		pl.m_InfectedCells.Add(sk);
		m_NewInfectedCellsToSend.Add(sk.m_MyKey);
		AddInfectedZone(sk);
	}
	
	private void AddAvailableCell(Plague pl, HexGridSphereWithSkirts.PointInfoSkirt sk)
	{
		// New candidates go to the high-priority pool; Dictionary.Add throws on a claimed key, so
		// callers check m_ActivatedCells first.
		pl.m_AvailableCellsHighPriority.Add(sk);
		m_ActivatedCells.Add(sk.m_MyKey, pl);
	}
	
	private void ChangeInProgressToInfected(Plague pl)
	{
		// Infects every in-progress cell. On the deciding side it then turns unclaimed expandable
		// neighbours into candidates and collects neighbouring fronts for fusion. Each fused front
		// is moved into pl and its keys are re-pointed, and the recursive call infects the
		// progress cells inherited from them.
		for (int i = pl.m_InProgressCells.Count - 1; i >= 0; --i)
		{
			HexGridSphereWithSkirts.PointInfoSkirt sk = pl.m_InProgressCells[i];
			AddInfectedCell(pl, sk);
		}
		// AddAvailableCells
		List<Plague> fusion = null;
		if (m_MyGameManager.IsResponsibleForDecisions())
		{
			for (int i = pl.m_InProgressCells.Count - 1; i >= 0; --i)
			{
				HexGridSphereWithSkirts.PointInfoSkirt sk = pl.m_InProgressCells[i];
				for (int j = 0; j < sk.m_ConnectedHex.Length; ++j)
				{
					HexGridSphereWithSkirts.PointInfoSkirt connectedSk = sk.m_ConnectedHex[j];
					if (CanExpendToSkirt(connectedSk))
					{
						// check if active :) if not active, all cool
						if (m_ActivatedCells.ContainsKey(connectedSk.m_MyKey))
						{
							Plague connectedPlauge = m_ActivatedCells[connectedSk.m_MyKey];
							if (connectedPlauge != pl)
							{
								if (fusion == null)
									fusion = new List<Plague>();
								if (!fusion.Contains(connectedPlauge))
									fusion.Add(connectedPlauge);
							}
						}
						else
						{
							AddAvailableCell(pl, connectedSk);
						}
					}
				}
			}
		}

		pl.m_InProgressCells.Clear();
		if (fusion != null)
		{
			for (int i = 0; i < fusion.Count; ++i)
			{
				List<int> changeg = new List<int>();
				fusion[i].TransferToPlague(pl);
				// Keys are collected first because writing into m_ActivatedCells during
				// enumeration would break the enumerator.
				foreach (var kvp in m_ActivatedCells)
				{
					if (kvp.Value == fusion[i])
						changeg.Add(kvp.Key);
				}
				for (int j = 0; j < changeg.Count; ++j)
				{
					m_ActivatedCells[changeg[j]] = pl;
				}
				m_Plagues.Remove(fusion[i]);
			}
			ChangeInProgressToInfected(pl);
		}

	}

	public override void ChangeInProgressToInfected()
	{
		base.ChangeInProgressToInfected();

		bool needToIterate = true;
		// Merges remove fronts from m_Plagues mid-loop and shift indices, so a front can be
		// skipped; passes repeat until none has progress cells.
		while (needToIterate)
		{
			needToIterate = false;
			for (int i = 0; i < m_Plagues.Count; ++i)
			{
				if (m_Plagues[i].m_InProgressCells.Count > 0)
				{
					needToIterate = true;
					ChangeInProgressToInfected(m_Plagues[i]);
				}
			}
		}
	}

	private void SearchForNextInProgress(Plague plague, int count)
	{
		// Example: count 3 for a front of weight 2 takes up to 6 random cells, from the
		// high-priority pool first, then the low-priority one.
		count = count * plague.m_Weight;
		while (count > 0 && plague.m_AvailableCellsHighPriority.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, plague.m_AvailableCellsHighPriority.Count);
			AddInProgressCell(plague, plague.m_AvailableCellsHighPriority[index]);
			plague.m_AvailableCellsHighPriority.RemoveAt(index);
			--count;
		}
		while (count > 0 && plague.m_AvailableCellsLowPriority.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, plague.m_AvailableCellsLowPriority.Count); 
			AddInProgressCell(plague, plague.m_AvailableCellsLowPriority[index]);
			plague.m_AvailableCellsLowPriority.RemoveAt(index);
			--count;
		}
	}
	
	public override void SearchForNextInProgress()
	{
		base.SearchForNextInProgress();
		int plaguesSize = Wave_CellsCount;
		for (int i = 0; i < m_Plagues.Count; ++i)
		{
			if (m_Plagues[i].m_InProgressCells.Count > 0)
			{
				Debug.LogError("Plague "+i+" already has in Progress Cells");
			}
			else
			{
				SearchForNextInProgress(m_Plagues[i], plaguesSize);
			}
		}
	}

	public override void StartInfection()
    {  
        base.StartInfection();

		int count = Wave_PlaguesCount;
		if (m_Plagues.Count > 0)
		{
			Debug.LogError("The Infection has already started");
			return;
		}
		
		// No we are wondering on the planet publicly looking for our next victim !
		Debug.LogWarning("StartInfection "+count);
        HexGridSphere grid = m_MyGameManager.m_BuildingManager.m_HexGrid;
        List<int> allKeys = grid.GetSortedKeys();
		for (int i = 0; i < count; ++i)
		{
			// Each seed starts at a random key and walks the sorted keys, wrapping around, until
			// it finds an expandable cell not yet claimed.
			int searchId = UnityEngine.Random.Range(0, allKeys.Count);
			Plague firstPlague = new Plague();
			while (true)
			{
				HexGridSphereWithSkirts.PointInfoSkirt sk = grid.GetHexForKey(allKeys[searchId]) as HexGridSphereWithSkirts.PointInfoSkirt;
				if (CanExpendToSkirt(sk) && !m_ActivatedCells.ContainsKey(sk.m_MyKey))
				{
					AddInProgressCell(firstPlague, sk);
					m_ActivatedCells.Add(sk.m_MyKey, firstPlague);
					break; // we found !
				}
				searchId = (searchId + 1) % allKeys.Count;
			}
			
			m_Plagues.Add(firstPlague);
		}
    }
	
	protected override void AddInfectedZone(HexGridSphereWithSkirts.PointInfoSkirt sk)
	{
		// Releases the cell's in-progress marker, if one exists, to the prefab buffer before
		// placing the infected prefab.
		if (m_ProgressZones.ContainsKey(sk.m_MyKey))
		{
			// destroy object
			LODObject progress = m_ProgressZones[sk.m_MyKey];
			progress.ClearHD();
			PrefabsBuffer.LetPrefabGo(progress.gameObject);
			m_ProgressZones.Remove(sk.m_MyKey);
		}
		var infectedgo = PlacePrefab2(PrefabArenaStuff.Plague_Infected, sk);
        m_InfectedZones.Add(sk.m_MyKey, infectedgo);
	}
}
