/*
 * Army screen page that switches between a wave view and a mob-picking view, places 3D mob models
 * and a captain in a shared 3D scene, and writes the chosen mob into a wave slot. UpdateContent
 * resets the view, spawns a model for each hireable mob type and starts the wave scroll, whose
 * callbacks register each MobWave for slot clicks. Clicking an empty slot remembers the wave and
 * slot index, builds MobInfo entries and shows the mob view. Picking a mob then resets the view
 * and updates that slot, while clicking an occupied slot passes MobType.Count for it. Awake
 * creates the collections and callbacks that UpdateContent uses.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
public class GUICanvasArmyView : GUICanvasPage
{
	public enum ViewType
	{
		Attack,
		Defense,
	}

	public MobWaveScroll				m_MobWaveScroll;
	public CanvasGroup					m_CanGrWaves;
	public CanvasGroup					m_CanGrMobs;
	public RectTransform				m_GrMobs;
	public GUIMonologue					m_Monologue;
	public UnityEngine.Events.UnityAction m_OnViewChangeClbck;
	public UnityEngine.Events.UnityAction m_OnScrollCalcDone;
	public ViewType						m_VType;

	public List<MobWave>				m_Waves;
	public Dictionary<string,MobInfo>	m_MobInfos;
	private Dictionary<string,GameObject>	m_MobModels;

	/// <summary>
	/// Holds the slot chosen by the last click on an empty slot; it is -1 until then and is read by
	/// PutMobInSlot.
	/// </summary>
	private int						m_SlotIndex = -1;

	private ArmyBookmarkManager		m_ArmyBookMan;

	private MobWave					m_WaveToUpdate;

	private bool					m_MobView;
	private GameObject				m_Capitan;
	private GameObject				m_PrfMobInfo;
	private string					m_HorseAdvice;
	private float					m_CharDisplacement;

	private void OnViewChange ()
	{
		if (m_OnViewChangeClbck != null)
			m_OnViewChangeClbck();
	}

	private void OnScrollCalcDone ()
	{
		if (m_OnScrollCalcDone != null)
			m_OnScrollCalcDone();
	}


	public bool MobView
	{
		get { return m_MobView; }
		private set { m_MobView = value; }
	}

	protected override void Awake ()
	{
		base.Awake();

		// The as cast gives null for any manager that is not an ArmyBookmarkManager; DisableHack
		// and EnableHack are later called on this reference.
		m_ArmyBookMan = m_Manager as ArmyBookmarkManager;

		m_PrfMobInfo = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.MobInfo) as GameObject;

		// When the scroll initialises, MobWaveScrollStart runs; each element the scroll sets up is
		// passed to WaveSetupSubsciption.
		m_MobWaveScroll.m_OnInitClbck += MobWaveScrollStart;
		m_MobWaveScroll.m_OnSetupSubscriptionClbck += WaveSetupSubsciption;
		m_MobWaveScroll.m_OnElementChangeClbck += WaveElemChange;

		m_Waves = new List<MobWave>();
		m_MobInfos = new Dictionary<string, MobInfo>();
		m_MobModels = new Dictionary<string, GameObject>();

		m_Monologue.Init();

		m_Monologue.SetInfo(string.Empty, string.Empty, null, GUIMonologue.TailType.None);
	}

	public override void UpdateContent ()
	{
		// These are the same three switches as in ForceResetView. Attack shows the captain and
		// passes off=true to the monologue. Defense hides the captain and shows the monologue only
		// if advice has been given.
		SwitchMobView(false);
		SwitchCapitan(m_VType == ViewType.Attack);
		SwitchMonolog(m_VType != ViewType.Defense);

		m_CharDisplacement = 0f;

		if (m_VType == ViewType.Attack)
		{
			Vector2 s =  CameraTracker.m_Camera.WorldToScreenPoint(GUICharPositions.c_CaptainBoundsMax);
			s /= m_WinScale;
		}

		// Half the page width is handed to the scroll as the character offset when
		// MobWaveScrollStart runs.
		m_CharDisplacement = GetWidth() / 2;

		// Mobs models
		MobType mtype = MobType.Count;
		GameObject mobprefab = null;

		// Clearing first keeps Add from throwing on a key left from a previous call.
		m_MobModels.Clear();

		// Walks the first six MobType values and skips any type that is not hireable; each model
		// is placed at the position GetSlotIndex gives for its type.
		int Count = 6;
		string mobkey = null;
		for (int i = 0; i < Count; i++)
		{
			mtype = (MobType)i;
			if (MobManager.isMobForHiring(mtype) == false)
			{
				continue;
			}

			mobprefab = PrefabManager.GetInstantiatedMobPrefab(mtype, null);
			if (mobprefab != null)
			{
				mobkey = StringBuffer.GetStringFromEnum(mtype);

				GUI3DWorld.PutGameObjectToMobPosition(mobprefab, GetSlotIndex(mtype));

				m_MobModels.Add(mobkey,mobprefab);
			}
		}

		// The first call initialises the scroll, whose init callback runs MobWaveScrollStart;
		// later calls go straight to SetupMobWaveScroll.
		if (m_MobWaveScroll.isInitialized() == false)
		{
			m_MobWaveScroll.ForceInitialize();
		}
		else
		{
			SetupMobWaveScroll();
		}
	}

	public void SetViewType (ViewType vtype)
	{
		m_VType = vtype;
	}

	private void MobWaveScrollStart ()
	{
		m_MobWaveScroll.TryInit(GetCanParentScale(), m_CharDisplacement);

		SetupMobWaveScroll();
	}

	private void SetupMobWaveScroll ()
	{
	}

	private void WaveSetupSubsciption (RectTransform rtrs, int index)
	{
		MobWave mw = rtrs.GetComponent<MobWave>();
		// Each scroll element is registered here, so a click on any of its slots reaches
		// WaveSlotClick.
		m_Waves.Add(mw);

		mw.m_OnSlotClickClbck += WaveSlotClick;
	}

	private void WaveElemChange (RectTransform rtrs, int index)
	{
	}

	private void SetupMobs ()
	{
		int Count = 6;

		MobType mtype = MobType.Count;
		MobInfo mob = null;
		GameObject mobhandle = null;

		string mobkey = null;

		for (int i = 0; i < Count; i++)
		{
			mtype = (MobType)i;
			if (MobManager.isMobForHiring(mtype) == false)
			{
				continue;
			}

			mobkey = StringBuffer.GetStringFromEnum(mtype);

			// A MobInfo entry is created once per mob type and reused when the mob view is opened
			// again; each new one is parented under m_GrMobs and wired to PutMobInSlot.
			if (m_MobInfos.ContainsKey(mobkey) == false)
			{
				// Create new mob
				GameObject go = (GameObject)Instantiate(m_PrfMobInfo);

				mob = go.GetComponent<MobInfo>();

				mob.m_RTransform.SetParent(m_GrMobs, false);

				m_MobInfos.Add(mobkey,mob);

				mob.m_OnBtnClickClbk += PutMobInSlot;
			}

			mob = m_MobInfos[mobkey];

			if (m_MobModels.ContainsKey(mobkey))
			{
				mobhandle = m_MobModels[mobkey];
			}
		}
	}

	/// <summary>
	/// Maps a mob type to a 3D-world slot: Melee 1, Mage 2, Explode 3, Siege 4, and any other type
	/// also falls back to 1.
	/// </summary>
	private static int GetSlotIndex (MobType mtype)
	{
		switch (mtype)
		{
			case MobType.Melee:		return 1;
			case MobType.Mage:		return 2;
			case MobType.Explode:	return 3;
			case MobType.Siege:		return 4;
		}

		return 1;
	}


	private void WaveSlotClick (MobWave wave, MobButton mbtn, int index)
	{
		m_WaveToUpdate = wave;

		// For an empty slot, the index is remembered and the mob list opens. For an occupied slot,
		// MobType.Count is passed as that slot's new type.
		if (mbtn.m_Occupied == false)
		{
			m_SlotIndex = index;

			SetupMobs();

			SwitchMobView(true);

			SwitchCapitan(false);
			SwitchMonolog(true);

			// Отрубить фокуса кнопку "куда можно поставить"
			m_ArmyBookMan.DisableHack();
		}
		else
		{
			m_WaveToUpdate.UpdateSlot(index, MobType.Count);
		}
	}

	private void SwitchMobView (bool on)
	{
		MobView = on;

		// Waves and the mob list are shown one at a time: the hidden group is transparent and is
		// neither interactable nor a raycast target.
		m_CanGrWaves.alpha = (on)? 0 : 1;
		m_CanGrWaves.interactable = !on;
		m_CanGrWaves.blocksRaycasts = !on;

		m_CanGrMobs.alpha = (on)? 1 : 0;
		m_CanGrMobs.interactable = (on)? true : false;
		m_CanGrMobs.blocksRaycasts = (on)? true : false;

		OnViewChange();
	}

	/// <summary>
	/// With preserve true, the captain is only deactivated for reuse. With false, it is removed
	/// from the 3D world and the reference is dropped, so the next show creates a new one.
	/// </summary>
	private void SwitchCapitan (bool on, bool preserve = true)
	{
		if (on)
		{
			if (m_Capitan == null)
			{
				m_Capitan = GUI3DWorld.CreateCharacter(PrefabPlanetCharacters.Captain, new Vector2(0.2f ,0));
				m_Capitan.transform.localRotation = Quaternion.Euler(new Vector3 (5, 140, 0));
			}
			else
			{
				m_Capitan.SetActive(true);
			}
		}
		else if (m_Capitan != null)
		{
			if (preserve)
			{
				m_Capitan.SetActive(false);
			}
			else
			{
				GUI3DWorld.RemoveObjectFromScreen(m_Capitan);
				m_Capitan = null;
			}
		}
	}

	private void SwitchMonolog (bool off)
	{
		// Turning the monologue on is refused while there is no advice text, so it stays switched
		// off.
		if (off == false && string.IsNullOrEmpty(m_HorseAdvice))
		{
			// По идее лошадь должна была что-то сказать,
			// но не сказала, поэтому выключаем обратно
			off = true;
		}

		m_Monologue.Switch(off);
	}

	private void PutMobInSlot (MobInfo minfo)
	{
		// The view is reset first; then the chosen mob is written into the slot index and wave
		// that WaveSlotClick stored.
		ForceResetView();

		m_WaveToUpdate.UpdateSlot(m_SlotIndex, minfo.m_MType);
	}


	public void HorseHasToSay (string advice)
	{
		// The stored advice is what lets SwitchMonolog show the monologue later; empty advice
		// clears the text but does not switch the monologue here.
		m_HorseAdvice = advice;
		m_Monologue.SetInfo(advice, string.Empty, null, GUIMonologue.TailType.None);

		if (string.IsNullOrEmpty(m_HorseAdvice) == false)
		{
			m_Monologue.Switch(false);
		}
	}

	public void ForceResetView ()
	{
		SwitchMobView(false);
		SwitchCapitan(m_VType == ViewType.Attack);
		SwitchMonolog(m_VType != ViewType.Defense);

		// "Вернуть" фокус кнопку "куда можно поставить"
		m_ArmyBookMan.EnableHack();
	}

	public void ReleaseObjects ()
	{
		// Destroys the captain rather than hiding it, closes the 3D scene and clears the advice,
		// so the monologue ends switched off.
		SwitchCapitan(false, false);

		GUI3DWorld.CloseLastScene();

		m_HorseAdvice = string.Empty;
		m_Monologue.SetInfo(string.Empty, string.Empty, null, GUIMonologue.TailType.None);
		SwitchMonolog(true);
	}

	public void SetScrollPosForTutorial ()
	{
		m_MobWaveScroll.SetScrollPosForTutorial();
	}

	public void SwitchScroll (bool off)
	{
		m_MobWaveScroll.Switch(off);
	}

	protected override void OnDisable ()
	{
		// Leaving the page drops the target wave and both external callbacks, so listeners have to
		// subscribe again after the page is re-enabled.
		m_WaveToUpdate = null;

		SwitchCapitan(false);

		SwitchScroll(false);

		m_OnViewChangeClbck = null;
		m_OnScrollCalcDone = null;
	}
}
}
