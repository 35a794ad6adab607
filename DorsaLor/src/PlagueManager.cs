/*
 * Runs a plague that spreads over the hex cells of a spherical arena in timed waves. InitPlagues
 * must run first: it sets the game manager and reads the wave timings. UpdatePlague is then called
 * repeatedly and moves between a warning phase and a plague phase. In the warning phase the next
 * cells are chosen: StartInfection on the first wave, SearchForNextInProgress on later ones. In
 * the plague phase in-progress cells become infected. Cell keys queued in the two send lists are
 * passed to the game manager and cleared, and both cell sets are saved and restored under
 * "plague".
 */
using UnityEngine;
using System.Collections.Generic;
using FENNOVO;
using System.Runtime.Serialization.Formatters.Binary;
using SimpleJSONExt;
using System.Threading;
using Timer = System.Timers.Timer;

/// <summary>
/// Класс для работы с болезнью на арене
/// </summary>
public class PlagueManager
{
	/// <summary>
	/// None means waiting for the next wave to start, and Warned means the warning was shown and
	/// the wave's plague delay is running.
	/// </summary>
	private enum WaveStatus{
		None,
		Warned
	}
	/// <summary>
	/// Timings read from the arena's "first", "second" and "time" fields. They are the first wave's
	/// offset, the gap between waves, and the delay from warning to plague. All three stay zero if
	/// no arena info is found.
	/// </summary>
	private int Wave_Start;
	private int Wave_Period;
	private int Wave_Plague;

	protected GameManagerBattleRoyale m_MyGameManager;

	protected GameObject m_DamageArea;
	private WaveStatus m_WaveStatus;
		
	/// <summary>
	/// Counts finished waves. In this class only ChangeInProgressToInfected increases it.
	/// </summary>
	protected int m_LastWaveNumber;
	/// <summary>
	/// Set whenever a message is shown, then handed to the next non-empty send and reset. If both
	/// lists are sent in one update, only the first send carries true.
	/// </summary>
	private bool m_ShowMessage;

	protected List<int> m_NewInProgressCellsToSend = new List<int>();
	protected List<int> m_NewInfectedCellsToSend = new List<int>();
		
	// key - номер гекса, value - активация префаба
	protected Dictionary<int, GameObject> m_InfectedZones = new Dictionary<int, GameObject>();
	/// <summary>
	/// A value is null when the cell is a mountain and no prefab was placed.
	/// </summary>
	protected Dictionary<int, LODObject> m_ProgressZones = new Dictionary<int, LODObject>();

	/// <summary>
	/// Размещает префаб на карте
	/// </summary>
	/// <param name="type">тип префаба</param>
	/// <param name="sk">гекс</param>
	/// <returns>Возвращает поставленный префаб</returns>
	public LODObject PlacePrefab(PrefabArenaStuff type, HexGridSphereWithSkirts.PointInfoSkirt sk)
	{
		float rad = m_MyGameManager.m_BuildingManager.m_HexGrid.m_PlanetRadius;
		// The prefab sits 1.5 units above the planet surface along the hex normal, scaled from the
		// cell's sphere scale times the planet diameter.
		float Height = rad+1.5f;

		var resP = PrefabBufferAdvanced.GetInstantiatedPrefabInfo<LODObject>(type, null, this);
		Transform t = resP.m_Transform;
		t.localScale =  Vector3.one * (BuildingManager.GetSphereScale(sk) * rad * 2f);
		t.localPosition = sk.m_NormalPoint*Height;
		t.up = sk.m_NormalPoint;

		return resP.m_Component;
	}
	/// <summary>
	/// Показ сообщения об угрозе болезни
	/// </summary>
	public void ShowWarningMessage()
	{
		GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("br_warn"), GUICanvasMessage.Kind.Normal);
	}
	/// <summary>
	/// Показ сообщения о восстании болезни
	/// </summary>
	public void ShowPlagueMessage()
	{
		GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("br_plague"), GUICanvasMessage.Kind.Warning);
	}
	/// <summary>
	/// Обработчик после добавления новых зараженных ячеек
	/// </summary>
	public virtual void NewInfectedCellsWereAddedAfterConnection()
	{
	}
	/// <summary>
	/// Обработчик события добавления новых зараженных ячеек
	/// </summary>
	public virtual void NewInfectedCellsWereAdded()
	{
	}
	public virtual void ChangeInProgressToInfected()
	{
		m_LastWaveNumber++;
	}
	public virtual void SearchForNextInProgress()
	{
	}
	protected bool CanExpendToSkirt(HexGridSphereWithSkirts.PointInfoSkirt sk)
	{
		return sk.m_HexHeight == 0;
	}
	public virtual void StartInfection()
	{
		m_MyGameManager.m_ZeroPlayer.CreatePlague(m_DamageArea);
	}
	public void UpdatePlague()
	{
		// Time since the current wave's start. Example with Wave_Start 60, Wave_Period 120,
		// Wave_Plague 30 and one finished wave: at duration 180 the value is 180-60-120=0, so the
		// warning fires. At 210 it is 30, so the plague fires and the next wave begins at 300.
		int currentTime = m_MyGameManager.m_ArenaManager.GetArenaDuration() - Wave_Start - m_LastWaveNumber * Wave_Period;
		switch (m_WaveStatus)
		{
		case WaveStatus.None:
			if (currentTime >= 0)
			{
				ShowWarningMessage();
				m_ShowMessage = true;
				m_WaveStatus = WaveStatus.Warned;
				// The first wave seeds the plague through the zero player using m_DamageArea.
				// Later waves pick cells from the existing spread.
				if (m_LastWaveNumber == 0)
				{
					StartInfection();
				}
				else
				{
					SearchForNextInProgress();
				}
			}
			break;
		case WaveStatus.Warned:
			if (currentTime >= Wave_Plague)
			{
				ShowPlagueMessage();
				m_ShowMessage = true;
				m_WaveStatus = WaveStatus.None;
				ChangeInProgressToInfected();
			}
			break;
		}
		// Each queue is sent only when it is non-empty and is cleared after sending.
		if (m_NewInProgressCellsToSend.Count != 0)
		{
			m_MyGameManager.SendNewInProgressCells(m_NewInProgressCellsToSend, m_ShowMessage);
			m_NewInProgressCellsToSend.Clear();
			m_ShowMessage = false;
		}
		if (m_NewInfectedCellsToSend.Count != 0)
		{
			m_MyGameManager.SendNewInfectedCells(m_NewInfectedCellsToSend, m_ShowMessage);
			m_NewInfectedCellsToSend.Clear();
			m_ShowMessage = false;
		}
	}
	/// <summary>
	/// Читает параметры волн болезни из информации об арене
	/// </summary>
	/// <returns>Информация об арене в формате JSON</returns>
	protected virtual JSONNode PreparePlague()
	{
		var res = ArenasInfo.GetArenaInfo(m_MyGameManager.GetLevelName());
		if (res != null)
		{
			Wave_Start = res["first"].AsInt;
			Wave_Period = res["second"].AsInt;
			Wave_Plague = res["time"].AsInt;
		}
		else
		{
			Debug.LogError("No arena info " + m_MyGameManager.GetLevelName());
		}
		return res;
	}
	/// <summary>
	/// Инициализация болезни
	/// </summary>
	/// <param name="manager">Менеджер игры</param>
	public virtual void InitPlagues(GameManager manager)
	{
		// m_MyGameManager is null unless manager is a GameManagerBattleRoyale. Every other method
		// reads it.
		m_MyGameManager = manager as GameManagerBattleRoyale;
			
		PreparePlague();
		// m_DamageArea is created only on the instance that makes decisions, and stays null
		// elsewhere.
		if (manager.IsResponsibleForDecisions())
		{
			m_DamageArea = new GameObject("Plague");
			Transform part = m_DamageArea.transform;
			part.parent = manager.m_Transform;
			part.localPosition = Vector3.zero;
			part.localRotation = Quaternion.identity;
			part.localScale = Vector3.one;
		}

		GameObject layer = new GameObject("SecondLayer");
		Transform tr = layer.transform;
		tr.parent = manager.m_Transform;
		tr.localPosition = Vector3.zero;
		tr.localRotation = Quaternion.identity;
		tr.localScale = Vector3.one;

		// A solid sphere collider 2 units smaller than the physics planet radius, centred on the
		// manager.
		var sphereCenter = layer.AddComponent<SphereCollider>();
		sphereCenter.isTrigger = false;
		sphereCenter.radius = manager.m_PhysicsManager.m_PlanetRadius - 2;
	}
	public virtual void SerializePlague(JSONClass json)
	{
		var data = json["plague"].AsObject;
		// Arrays are written only when not empty, so a missing "x" or "y" means an empty set.
		// DeserializePlague checks for the keys for that reason.
		if (m_ProgressZones.Count != 0)
		{
			var jp = new JSONArray();
			data["x"] = jp;
			int num = 0;
			foreach (var item in m_ProgressZones)
			{
				jp[num++].AsInt = item.Key;
			}
		}
		if (m_InfectedZones.Count != 0)
		{
			var jp = new JSONArray();
			data["y"] = jp;
			int num = 0;
			foreach (var item in m_InfectedZones)
			{
				jp[num++].AsInt = item.Key;
			}
		}
	}
	public virtual void DeserializePlague(JSONClass json)
	{
		var data = json["plague"].AsObject;
		if (data.ContainsKey("x"))
		{
			JSONArray arr = data["x"].AsArray;
			for (int i = 0; i < arr.Count; i++)
			{
				AddInProgressZone(arr[i].AsInt);
			}
		}
		if (data.ContainsKey("y"))
		{
			JSONArray arr = data["y"].AsArray;
			for (int i = 0; i < arr.Count; i++)
			{
				AddInfectedZone(arr[i].AsInt);
			}
			// The hook runs only when saved infected cells were present.
			this.NewInfectedCellsWereAddedAfterConnection();
		}
	}
	/// <summary>
	/// Информация, можно ли сбросить предмет в ячейке
	/// </summary>
	public bool CanDropItemsInCell(int key)
	{
		return !m_InfectedZones.ContainsKey(key);
	}
	/// <summary>
	/// Добавить область прогресса болезни
	/// </summary>
	/// <param name="key">Ключ ячейки</param>
	public void AddInProgressZone(int key)
	{
		// A repeated key is logged and ignored.
		if (m_ProgressZones.ContainsKey(key))
		{
			Debug.LogError("AddInProgressZone error " + key);
		}
		else
		{
			AddInProgressZone(m_MyGameManager.m_BuildingManager.m_HexGrid.GetHexForKey(key) as HexGridSphereWithSkirts.PointInfoSkirt);
		}
	}
	private void AddInProgressZone(HexGridSphereWithSkirts.PointInfoSkirt sk)
	{
		LODObject LODOobj = null;
		// Mountain cells get no prefab but are still recorded and still raise the event.
		if (!m_MyGameManager.m_BuildingManager.IsCellMountainOrFakeMountain(sk.m_MyKey))
		{
			LODOobj = PlacePrefab(PrefabArenaStuff.Plague_Progress, sk);
		}
		m_ProgressZones.Add(sk.m_MyKey, LODOobj);

		m_MyGameManager.m_EventManager.OnAddInProgressPlagueZone(sk);
	}
	/// <summary>
	/// Добавить зараженную зону
	/// </summary>
	/// <param name="key">ключ ячейки</param>
	public void AddInfectedZone(int key)
	{
		// A cell that was in progress has its prefab released back to the buffer before it becomes
		// infected. A key that is already infected is skipped without logging.
		if (m_ProgressZones.ContainsKey(key))
		{
			LODObject LODOobj = m_ProgressZones[key];
			if (LODOobj != null)
			{
				LODOobj.ClearHD();
				PrefabsBuffer.LetPrefabGo(LODOobj.gameObject);
			}
			m_ProgressZones.Remove(key);

		}
		if (!m_InfectedZones.ContainsKey(key))
		{
			AddInfectedZone(m_MyGameManager.m_BuildingManager.m_HexGrid.GetHexForKey(key) as HexGridSphereWithSkirts.PointInfoSkirt);
		}
	}
	protected virtual void AddInfectedZone(HexGridSphereWithSkirts.PointInfoSkirt sk)
	{
		// Infected entries hold no object in this class.
		m_InfectedZones.Add(sk.m_MyKey, null);

		m_MyGameManager.m_EventManager.OnAddInfectedPlagueZone(sk);
	}
}
