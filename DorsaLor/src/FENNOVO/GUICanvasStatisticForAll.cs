/*
 * Drives a leaderboard page: the player picks a statistics category and then a filter (hero,
 * arena, damage type or position), and a ranked list of players appears in a virtualised scroll
 * with a header that sticks to the table. Awake builds the arena, damage-type and position toggles
 * once and wires the scroll and question-button callbacks. OnEnable rebuilds the pooled hero
 * toggles and category buttons and asks for the player's own stats, and UpdateContent selects the
 * first category. Every filter handler snapshots the current category and meta type, calls
 * Tops.LoadTops, and OnTop sorts the reply and feeds the scroll. Closing or hiding the page hands
 * the pooled toggles back to the buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using DorsaLor.Network.Statistics;
using UnityEngine.UI;

namespace FENNOVO
{
	public class GUICanvasStatisticForAll: GUICanvasPage
{
	
	/// <summary>
	/// Chooses how rows and the previous champion are set up. None is used for damage-type and
	/// position filters and hides m_DataText in OnTop. Hero filters choose KDA when the category
	/// path contains "kills" and WinLose otherwise. Arena filters always use WinLose.
	/// </summary>
	public enum StatisticMetaType
	{
		None = 0,
		WinLose = 1,
		KDA = 2
	}
	
	/// <summary>
	/// Filled by Localize and read by the two question buttons; they stay empty until Localize has
	/// run.
	/// </summary>
	private static string s_TableQHeader = string.Empty;
	private static string s_TopQHeader = string.Empty;
	private static string s_TopQMessage = string.Empty;

	/// <summary>
	/// Set by SetPanel and overwritten again in OnTop from the value captured when the load was
	/// requested; every load, row setup and table question reads it.
	/// </summary>
	private CommonParameters.StatisticsTypeInfo m_SelectedType;
	[UnityEngine.Header("Header Panel")]
	public UnityEngine.UI.Text m_PanelHeaderText;

	private StatisticMetaType m_StatisticMetaType;

	
	public UnityEngine.UI.Text m_StatsTypeText;

	
	//---------Left Panel---------
	[UnityEngine.Header("Left Panel")]
	public RectTransform m_LeftPanel;
	/// <summary>
	/// Taken from m_LeftPanel in Awake so only one category button can be on at a time.
	/// </summary>
	private ToggleGroup m_TgLeftPanel;

	/// <summary>
	/// Category buttons taken from the prefab pool in InitButtons on every enable and handed back
	/// in ReleaseButtons.
	/// </summary>
	private List<UnityEngine.UI.IcoTextToggle_New> m_SelectionToggles= new List<UnityEngine.UI.IcoTextToggle_New>();

	
	//Questions
	[Header("Questions Buttons")]
	public CommonButton m_TopQuestionBtn;
	public CommonButton m_TableQuestionBtn;

	
	//---------Hero Group---------
	public Text m_PreviosChampText;
	public RectTransform m_HeroGroup;
	private ToggleGroup m_TglHeroGroup;

	/// <summary>
	/// Scene toggle in the same group as the hero toggles; its circle info is appended last to
	/// m_CircleInfosHeroes.
	/// </summary>
	public CommonToggle m_AllHeros;
	
	/// <summary>
	/// Pooled hero toggles, rebuilt on each enable and returned by ReleaseHeroes.
	/// </summary>
	private List<CharToggle> m_CharToggles = new List<CharToggle>();

	/// <summary>
	/// One circle info per hero in sorted order, followed by the All Heroes one; cleared and
	/// refilled by InitHeroes.
	/// </summary>
	private List<StatisticNumberCircleInfo> m_CircleInfosHeroes = new List<StatisticNumberCircleInfo>();

	
	//---------Arena Group---------
	public RectTransform m_ArenasGroup;
	private ToggleGroup m_TglArenaGroup;

	/// <summary>
	/// Instantiated once in Awake, and only for real arenas; SetPanel selects element 0 as the
	/// default.
	/// </summary>
	private List<ArenaStatToggle> m_ArenaSelectInfos = new List<ArenaStatToggle>();
	
	private List<StatisticNumberCircleInfo> m_CircleInfosArenas = new List<StatisticNumberCircleInfo>();
	
	
	//---------DamageType Group---------
	public RectTransform m_DamageTypeGroup;
	/// <summary>
	/// Shows the first leader returned with a top; its rect is hidden while a load is pending and
	/// shown again by OnTop.
	/// </summary>
	public StatisticInfo m_PreviosChamp;
	public RectTransform m_PreviosChampRect;
	public List<CommonToggle> m_DamageTypeToggles;
	public ToggleGroup m_TglDamageGroup;

	
	private List<StatisticNumberCircleInfo> m_CircleInfosDamadge = new List<StatisticNumberCircleInfo>();

	
	//---------Position Group---------
	public RectTransform m_PositionGroup;
	public List<CommonToggle> m_PositionToggles;

	private List<StatisticNumberCircleInfo> m_CircleInfosPosition = new List<StatisticNumberCircleInfo>();


	//---------Table Scroll---------
	private Dictionary<CommonParameters.StatisticsTypeInfo,StatisticNumberCircleInfo> m_CircleInfosTops;
	
	[Header("Panel Scroll")]
	public RectTransform m_RTrsLeagueInfo;
	public RectTransform m_RTrsHeaderInfo;
	public SmartScroll m_PlayerScroll;
	public RectTransform m_ScrollWindow;

	/// <summary>
	/// Rows of the current top, sorted by descending value in OnTop; stays null until the first
	/// reply arrives, and the scroll code checks for that.
	/// </summary>
	private List<TopItem> m_TopItems;

	/// <summary>
	/// Stays null until the personal-stat reply arrives. SetupPersonalStatForPanel does nothing
	/// while it is null, so counters are filled by whichever runs later: this callback or SetPanel.
	/// </summary>
	private PersonalStat m_PersonalStat;

	/// <summary>
	/// Height of the league info block, read once in Awake and passed to the scroll as its offset.
	/// </summary>
	private float m_ScrollOffset;

	/// <summary>
	/// Positions worked out by CalcDataForTableHeader. The Gl values are window coordinates and the
	/// Loc values are relative to the league centre; Min and Max bound the sticky header's y.
	/// </summary>
	private Vector2 m_GlobalLeaugueInfoPos;
	private Vector2 m_GlHeaderInfoPosMin;
	private Vector2 m_GlHeaderInfoPosMax;
	private Vector2 m_LocHdrInfoPosMin;
	private Vector2 m_LocHdrInfoPosMax;
	private Vector2 m_GlLeaguePos;

	/// <summary>
	/// Scratch values reused by CalcHeaderInfoPos on each scroll move.
	/// </summary>
	private RectTransform m_TempRTrs;
	private Vector2 m_TempPos;

	//---------Table Members Info---------
	[Header("Table Info")]
	public Text m_PlayerText;
	public Text m_ScoresText;
	public Text m_ServerText;
	public Text m_DataText;
	

	/// <summary>
	/// The header bounds depend on the window size, so they are recalculated; the header then goes
	/// back to its lowest position and the scroll is re-initialised with the parent's scale.
	/// </summary>
	public override void ScaleChange()
	{
		base.ScaleChange();
		CalcDataForTableHeader();
		m_RTrsHeaderInfo.anchoredPosition = m_LocHdrInfoPosMin;
		m_PlayerScroll.TryInit(GetCanParentScale(), m_ScrollOffset, 0);
	}

	/// <summary>
	/// The ToggleGroups must be fetched before InitArenas, which assigns m_TglArenaGroup to each
	/// new arena toggle.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		m_WType = WindowType.StatisticForAll;
		
		m_TgLeftPanel = m_LeftPanel.GetComponent<ToggleGroup>();
		m_TglHeroGroup = m_HeroGroup.GetComponent<ToggleGroup>();
		m_TglArenaGroup = m_ArenasGroup.GetComponent<ToggleGroup>();

		m_PreviosChampRect = m_PreviosChamp.GetComponent<RectTransform>();
		m_PreviosChampRect.ShowElement(false);
		
		InitArenas();
		InitDamageTypes();
		InitPositions();

		// Subscribed only here, once; ScrollStart runs when the scroll has initialised and
		// Subscribe runs for each row object it creates.
		m_PlayerScroll.m_OnInitClbck += ScrollStart;
		m_PlayerScroll.m_OnElementChangeClbck += OnElementChangeClbck;
		m_PlayerScroll.m_OnSetupSubscriptionClbck += Subscribe;
		m_PlayerScroll.m_OnScrollMoveClbck += ScrollMove;

		m_TopQuestionBtn.m_OnBtnClickClbck += OnTopQuestion;
		m_TableQuestionBtn.m_OnBtnClickClbck += OnTableQuestion;

		m_ScrollOffset = m_RTrsLeagueInfo.sizeDelta.y;
		CalcDataForTableHeader();
		m_RTrsHeaderInfo.anchoredPosition = m_LocHdrInfoPosMin;
	}

	/// <summary>
	/// Hero and category toggles are rebuilt here because OnBeforeAnyCloseOrHide returns them to
	/// the pool. InitButtons must run before the personal-stat reply, which walks
	/// m_CircleInfosTops.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		InitHeroes();
		InitButtons();
		Tops.LoadPersonalStat(LoadPersonalStatCallBack);
	}
	
	public override void UpdateContent()
	{
		base.UpdateContent();
		SelectDefault();
	}

	/// <summary>
	/// Fills every category counter, then the filter counters of the panel now shown.
	/// </summary>
	void LoadPersonalStatCallBack(PersonalStat personalStat)
	{
		foreach (var info in m_CircleInfosTops)
		{
			info.Value.SetupTop(info.Key, personalStat);
		}
		m_PersonalStat = personalStat;
		SetupPersonalStatForPanel();

	}
	
	void InitButtons()
	{
		// One left-panel button is made for each statistics category from the configuration.
		List<CommonParameters.StatisticsTypeInfo> sInfos = CommonParameters.GetStatisticsInfo().GetStatisticsTypeInfos();
		m_CircleInfosTops = new Dictionary<CommonParameters.StatisticsTypeInfo, StatisticNumberCircleInfo>();
		foreach (var type in sInfos)
		{
			GameObject go = PrefabManager.GetInstantiatedPrefab(PrfUIUnsortBuffered.BtnStatisticType);
			IcoTextToggle_New toggle = go.GetComponent<IcoTextToggle_New>();
			StatisticNumberCircleInfo circleInfo = go.GetComponent<StatisticNumberCircleInfo>();
			circleInfo.DigitsCountCut = 0;
			circleInfo.Number = 0;
			
			CommonParameters.QuestsInfo.TasksInfo tasksInfo = CommonParameters.GetQuestsInfo().GetTasksInfo();
			int maxQuestsPerDay = tasksInfo.GetMaxResetsPerDayPerTask();

			// Pooled instances are cleared before reuse, just as ReleaseButtons clears them before
			// returning them.
			toggle.ClearForBuffer();
			
			toggle.m_RTransform.SetParent(m_LeftPanel, false);
			
			//GiveData
			toggle.GiveData(LocalizationManager.GetLocalization(type.GetButtonLocal()));
			
			m_CircleInfosTops[type] = circleInfo;
			// Only switching on acts, so the button that turns off when another is picked does not
			// reload the panel.
			toggle.m_OnToggleSwitchClbck = (arg0 =>
			{
				if (arg0.isOn)
				{
					SetPanel(type);
				}
			});
			toggle.group = m_TgLeftPanel;
			m_SelectionToggles.Add(toggle);
		}
	}
	
	/// <summary>
	/// Hero toggles come from the pool and all call OnCharSelect, which reads the hero type from
	/// the toggle itself.
	/// </summary>
	void InitHeroes()
	{
		List<HeroType> heroes = GUIManager.m_Instance.GetSortedHeroesToShow();
		m_CircleInfosHeroes.Clear();
		for (int i = 0; i < heroes.Count; i++)
		{
			GameObject go = PrefabManager.GetInstantiatedPrefab(PrfUIUnsortBuffered.TglCharHeroStatistic);
			CharToggle toggle = go.GetComponent<CharToggle>();
			StatisticNumberCircleInfo circleInfo = go.GetComponent<StatisticNumberCircleInfo>();
			circleInfo.DigitsCountCut = 0;
			circleInfo.Number = 0;
			
			toggle.ClearForBuffer();
			
			toggle.m_RTransform.SetParent(m_HeroGroup, false);
			toggle.group = m_TglHeroGroup;
			toggle.m_OnClickClbck_New = OnCharSelect;
			
			toggle.GiveData(GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter(), heroes[i], string.Empty, 0);
			
			m_CharToggles.Add(toggle);
			m_CircleInfosHeroes.Add(circleInfo);
			
		}
		
		// All Heroes is wired again on each enable; its counter is added after the hero counters
		// so the list order matches the toggles.
		m_AllHeros.m_OnClickClbck = OnAllheros;
		StatisticNumberCircleInfo circleInfo2 = m_AllHeros.GetComponent<StatisticNumberCircleInfo>();
		circleInfo2.DigitsCountCut = 0;
			circleInfo2.Number = 0;
		m_CircleInfosHeroes.Add(circleInfo2);
		m_AllHeros.group = m_TglHeroGroup;
	}
	
	/// <summary>
	/// Turning the first button off before on forces a change, so its on-switch callback reaches
	/// SetPanel even if it was already on.
	/// </summary>
	void SelectDefault()
	{
		if (m_SelectionToggles.Count > 0)
		{
			m_SelectionToggles[0].isOn = false;
			m_SelectionToggles[0].isOn = true;
		}
	}

	/// <summary>
	/// Runs only when ButtonClick allows it; the message is the description of the category
	/// selected at click time.
	/// </summary>
	private void OnTableQuestion(ComplexButton complexButton)
	{
		GUIManager.m_Instance.ButtonClick(allow =>
		{
			if (allow)
			{
				string strTempQMessage = LocalizationManager.GetLocalization(m_SelectedType.GetDescriptionLocal());
				GUIManager.m_Instance.ShowGenericMessage(s_TableQHeader, strTempQMessage);
			}
		}, true);
	}
	
	private void OnTopQuestion(ComplexButton complexButton)
	{
		GUIManager.m_Instance.ButtonClick(allow =>
		{
			if (allow)
			{
				GUIManager.m_Instance.ShowGenericMessage(s_TopQHeader, s_TopQMessage);
			}
		}, true);
	}
	
	
	/// <summary>
	/// Stores the category first, because the default filter handlers below read m_SelectedType. It
	/// shows exactly one filter group, matching the category's stat type, then loads that group's
	/// first filter. The default branch covers DamageType and any other type.
	/// </summary>
	void SetPanel(CommonParameters.StatisticsTypeInfo type)
	{
		SetStatType(type);
		m_PanelHeaderText.text =  LocalizationManager.GetLocalization(type.GetTitleLocal()) + ":";
		m_HeroGroup.ShowElement(type.GetStatType() == CommonParameters.StatisticsInfo.StatisticType.Heroes);
		m_ArenasGroup.ShowElement(type.GetStatType() == CommonParameters.StatisticsInfo.StatisticType.Arenas);
		m_DamageTypeGroup.ShowElement(type.GetStatType() == CommonParameters.StatisticsInfo.StatisticType.DamageType);
		m_PositionGroup.ShowElement(type.GetStatType() == CommonParameters.StatisticsInfo.StatisticType.Position);

		switch (type.GetStatType())
		{
			case CommonParameters.StatisticsInfo.StatisticType.Heroes:
			{
				// Called directly because the group toggle may already be on; the argument is
				// ignored.
				OnAllheros(0);
				m_AllHeros.isOn = true;
			}
				break;
			case CommonParameters.StatisticsInfo.StatisticType.Arenas:
			{
				// Needs at least one real arena, since InitArenas skips the rest.
				m_ArenaSelectInfos[0].isOn = true;
				OnSelectArena(m_ArenaSelectInfos[0]);
			}
				break;
			case CommonParameters.StatisticsInfo.StatisticType.Position:
			{
				m_PositionToggles[0].isOn = true;
				OnPosition(0);
			}
				break;
			default:
			{
				m_DamageTypeToggles[0].isOn = true;
				OnDamageType(0);
			}
				break;
		}
		
		SetupPersonalStatForPanel();
	}

	/// <summary>
	/// Each filter group has its own counter list and setup call; the category path picks the
	/// figure shown on each counter.
	/// </summary>
	private void SetupPersonalStatForPanel()
	{
		if(m_PersonalStat == null)
			return;
		switch (m_SelectedType.GetStatType())
		{
			case CommonParameters.StatisticsInfo.StatisticType.Heroes:
			foreach (var info in m_CircleInfosHeroes)
			{
				info.SetupHeroTop(m_SelectedType.GetPath(), m_PersonalStat);
			}
			break;
			case CommonParameters.StatisticsInfo.StatisticType.Arenas:
			foreach (var info in m_CircleInfosArenas)
			{
				info.SetupArenaTop(m_SelectedType.GetPath(), m_PersonalStat);
			}
			break;
			case CommonParameters.StatisticsInfo.StatisticType.DamageType:
			foreach (var info in m_CircleInfosDamadge)
			{
				info.SetupDamadgeTop(m_SelectedType.GetPath(), m_PersonalStat);
			}
			break;
			case CommonParameters.StatisticsInfo.StatisticType.Position:
			foreach (var info in m_CircleInfosPosition)
			{
				info.SetupPositionTop(m_SelectedType.GetPath(), m_PersonalStat);
			}
			break;
		}
	}

	/// <summary>
	/// Each toggle receives its list index through Init. OnDamageType treats 1, 2 and 3 as players,
	/// buildings and mobs, and any other id as the unfiltered top.
	/// </summary>
	private void InitDamageTypes()
	{
		m_CircleInfosDamadge.Clear();
		for (int i = 0; i < m_DamageTypeToggles.Count; i++)
		{
			CommonToggle tgl = m_DamageTypeToggles[i];
			tgl.Init(i);
			tgl.m_OnClickClbck = OnDamageType;
			StatisticNumberCircleInfo circleInfo = tgl.GetComponent<StatisticNumberCircleInfo>();
			circleInfo.DigitsCountCut = 0;
			circleInfo.Number = 0;
			m_CircleInfosDamadge.Add(circleInfo);
		}
	}

	/// <summary>
	/// Category and meta type are captured before the asynchronous load, so OnTop shows the reply
	/// with the selection that asked for it even if the player has switched since.
	/// </summary>
	void OnDamageType(int id)
	{
		GUIManager.m_Instance.SwitchWait(true, true);
		m_PreviosChampRect.ShowElement(false);
		SetStatMetaType(StatisticMetaType.None);
		CommonParameters.StatisticsTypeInfo sType = m_SelectedType;
		StatisticMetaType mType = m_StatisticMetaType;
		switch (id)
		{
			case 1:
			{
				Tops.LoadTops(CommonParameters.StatisticsInfo.StatisticDamageType.DamagePlayers, m_SelectedType.GetPath(), kek => 
				{ 
					OnTop(kek, sType, mType);
				});
				m_StatsTypeText.text = LocalizationManager.GetLocalization(CommonParameters.StatisticsInfo.StatisticDamageType.DamagePlayers);
			} break;
			case 2:
			{
				Tops.LoadTops(CommonParameters.StatisticsInfo.StatisticDamageType.DamageBuildings, m_SelectedType.GetPath(), kek => 
				{ 
					OnTop(kek, sType, mType);
				});
				m_StatsTypeText.text = LocalizationManager.GetLocalization(CommonParameters.StatisticsInfo.StatisticDamageType.DamageBuildings);
			} break;
			case 3:
			{
				Tops.LoadTops(CommonParameters.StatisticsInfo.StatisticDamageType.DamageMobs, m_SelectedType.GetPath(), kek => 
				{ 
					OnTop(kek, sType, mType);
				});
				m_StatsTypeText.text = LocalizationManager.GetLocalization(CommonParameters.StatisticsInfo.StatisticDamageType.DamageMobs);
			} break;
			default:
			{
				m_StatsTypeText.text = LocalizationManager.GetLocalization("win_sfa_all");
				Tops.LoadTops(m_SelectedType.GetPath(), kek => 
				{ 
					OnTop(kek, sType, mType);
				});
				
			} break;
		}
	}
	
	private void InitPositions()
	{
		m_CircleInfosPosition.Clear();
		for (int i = 0; i < m_PositionToggles.Count; i++)
		{
			CommonToggle tgl = m_PositionToggles[i];
			tgl.Init(i);
			tgl.m_OnClickClbck = OnPosition;
			
			StatisticNumberCircleInfo circleInfo = tgl.GetComponent<StatisticNumberCircleInfo>();
			circleInfo.DigitsCountCut = 0;
			circleInfo.Number = 0;
			m_CircleInfosPosition.Add(circleInfo);
		}
	}
	/// <summary>
	/// Position toggles are numbered from 0 but the load and label use positions from 1. For
	/// example, the first toggle gives id 1, label key "win_st_top1" and LoadTops(1, path, …).
	/// </summary>
	void OnPosition(int id)
	{
		GUIManager.m_Instance.SwitchWait(true, true);
		m_PreviosChampRect.ShowElement(false);
		SetStatMetaType(StatisticMetaType.None);
		CommonParameters.StatisticsTypeInfo sType = m_SelectedType;
		StatisticMetaType mType = m_StatisticMetaType;

		id++;
			
		m_StatsTypeText.text = LocalizationManager.GetLocalization("win_st_top" + id);
			
		Tops.LoadTops(id, m_SelectedType.GetPath(), kek => 
		{ 
			OnTop(kek, sType, mType);
		});
	}

	/// <summary>
	/// Loads the top for all heroes with no hero filter. A path such as "hero_kills" gives KDA; a
	/// path without "kills" gives WinLose.
	/// </summary>
	void OnAllheros(int arg1)
	{
		m_StatsTypeText.text = LocalizationManager.GetLocalization("win_sfa_all");
		SetStatMetaType(m_SelectedType.GetPath().Contains("kills") ? StatisticMetaType.KDA : StatisticMetaType.WinLose);
		CommonParameters.StatisticsTypeInfo sType = m_SelectedType;
		StatisticMetaType mType = m_StatisticMetaType;
		
		Tops.LoadTops(m_SelectedType.GetPath(), kek => 
		{
			OnTop(kek, sType, mType);
		});
	}
	
	/// <summary>
	/// Toggles that are not CharToggle are ignored. Otherwise the toggle's hero type sets both the
	/// label and the load filter.
	/// </summary>
	void OnCharSelect(ComplexToggle ctgl)
	{
		CharToggle t = ctgl as CharToggle;
		if (t != null)
		{
			GUIManager.m_Instance.SwitchWait(true, true);
			m_PreviosChampRect.ShowElement(false);
			SetStatMetaType(m_SelectedType.GetPath().Contains("kills") ? StatisticMetaType.KDA : StatisticMetaType.WinLose);
			CommonParameters.StatisticsTypeInfo sType = m_SelectedType;
			StatisticMetaType mType = m_StatisticMetaType;
			
			m_StatsTypeText.text = LocalizationManager.GetHeroLocalization(t.m_HType);
			
			Tops.LoadTops(t.m_HType, m_SelectedType.GetPath(), kek => 
			{ 
				OnTop(kek, sType, mType);
			});
		}
	}
	
	/// <summary>
	/// The prefab is loaded once and instantiated straight under m_ArenasGroup, not taken from the
	/// pool. Because non-real arenas are skipped, indices in m_ArenaSelectInfos do not follow the
	/// arena list.
	/// </summary>
	private void InitArenas()
	{
		List<ArenasInfo.ArenaInfo> arenas = ArenasInfo.GetArenaList();
		UnityEngine.Object prefab = PrefabManager.LoadUnsortedPrefab(PrfUIUnsortBuffered.TglArenaStat);
		m_CircleInfosArenas.Clear();
		for (int i = 0; i < arenas.Count; i++)
		{
			if(!arenas[i].m_IsRealArena)
				continue;
			GameObject go = Instantiate(prefab, m_ArenasGroup) as GameObject;
			ArenaStatToggle toggle = go.GetComponent<ArenaStatToggle>();
			StatisticNumberCircleInfo circleInfo = go.GetComponent<StatisticNumberCircleInfo>();
			circleInfo.DigitsCountCut = 0;
			circleInfo.Number = 0;
			
			toggle.group = m_TglArenaGroup;
			toggle.m_OnClickClbck_New = OnSelectArena;
			
			m_ArenaSelectInfos.Add(toggle);
			
			m_CircleInfosArenas.Add(circleInfo);
			toggle.GiveData(arenas[i].m_Name);
		}
	}
	/// <summary>
	/// The arena name is used both for the localized label and as the load filter.
	/// </summary>
	private void OnSelectArena(ComplexToggle ctgl)
	{
		ArenaStatToggle t = ctgl as ArenaStatToggle;
		GUIManager.m_Instance.SwitchWait(true, true);
		m_PreviosChampRect.ShowElement(false);
		m_StatsTypeText.text = LocalizationManager.GetArenaLocalization(t.GetArenaName());
		SetStatMetaType(StatisticMetaType.WinLose);
		CommonParameters.StatisticsTypeInfo sType = m_SelectedType;
		StatisticMetaType mType = m_StatisticMetaType;
		
		Tops.LoadTops(t.GetArenaName(), m_SelectedType.GetPath(), kek => 
		{
			OnTop(kek, sType, mType);
		});
	}
	
	private void SetStatType(CommonParameters.StatisticsTypeInfo sType)
	{
		m_SelectedType = sType;
	}
	
	private void SetStatMetaType(StatisticMetaType mType)
	{
		m_StatisticMetaType = mType;
	}
	
	/// <summary>
	/// Restores the selection captured by the handler, then sorts rows by value, highest first:
	/// values 5, 12, 8 become 12, 8, 5. Ranks are assigned later from this order in
	/// OnElementChangeClbck.
	/// </summary>
	private void OnTop(Top top, CommonParameters.StatisticsTypeInfo sType, StatisticMetaType mType)
	{
		SetStatType(sType);
		SetStatMetaType(mType);
		
		m_TopItems = top.GetTops();
		
		m_TopItems = m_TopItems.OrderByDescending(item => item.GetValue()).ToList();
		
		GUIManager.m_Instance.SwitchWait(false, true);
		m_PreviosChampRect.ShowElement(true);
		SetupScroll();
		// The extra data column is shown only for WinLose and KDA tops.
		m_DataText.ShowElement(m_StatisticMetaType != StatisticMetaType.None);
			
		List<TopItem> leaders = top.GetLeaders();
		// If no leaders are returned, the previous-champion block is hidden; otherwise it shows
		// the first leader without a rank.
		if (leaders == null || leaders.Count == 0)
		{
			m_PreviosChamp.gameObject.SetActive(false);
			return;
		}
		m_PreviosChamp.gameObject.SetActive(true);
		m_PreviosChamp.SetupInfo(leaders[0], sType.GetStatType(), mType);
		m_PreviosChamp.m_Position.ShowElement(false);
	}


	/// <summary>
	/// Also fills the static question texts used by OnTopQuestion and OnTableQuestion.
	/// </summary>
	public override void Localize()
	{
		m_PlayerText.text = LocalizationManager.GetLocalization("a_1683");
		m_ScoresText.text = LocalizationManager.GetLocalization("win_scr");
		m_PreviosChampText.text = LocalizationManager.GetLocalization("win_sfa_pc");
		m_ServerText.text = LocalizationManager.GetLocalization("win_server");
		m_DataText.text = LocalizationManager.GetLocalization("win_sfa_data");

		//Questions
		s_TableQHeader = LocalizationManager.GetLocalization("win_sfa_qthh");
		s_TopQHeader = LocalizationManager.GetLocalization("win_sfa_qth");
		s_TopQMessage = LocalizationManager.GetLocalization("win_sfa_qtm");
	}
	
	
	/// <summary>
	/// The league centre is half the window plus the scroll window offset. The header's y range is
	/// the league info block's bottom and top, each moved inward by a third of the header height.
	/// For example, a window height of 1000, a scroll height of 600, a league block 100 high and a
	/// header 30 high give a league y of 500, an info y of 800, Min 760 and Max 840, or local 260
	/// and 340.
	/// </summary>
	void CalcDataForTableHeader()
	{
		m_GlLeaguePos.x = m_WinWidth / 2f + m_ScrollWindow.anchoredPosition.x;
		m_GlLeaguePos.y = m_WinHeight / 2f + m_ScrollWindow.anchoredPosition.y;

		m_GlobalLeaugueInfoPos.x = m_GlLeaguePos.x + m_RTrsLeagueInfo.anchoredPosition.x;
		m_GlobalLeaugueInfoPos.y = m_GlLeaguePos.y + m_ScrollWindow.rect.height / 2f + m_RTrsLeagueInfo.anchoredPosition.y;

		m_GlHeaderInfoPosMin.x = m_GlobalLeaugueInfoPos.x;
		m_GlHeaderInfoPosMin.y = m_GlobalLeaugueInfoPos.y - m_RTrsLeagueInfo.sizeDelta.y / 2f + m_RTrsHeaderInfo.sizeDelta.y / 3f;

		m_GlHeaderInfoPosMax.x = m_GlobalLeaugueInfoPos.x;
		m_GlHeaderInfoPosMax.y = m_GlobalLeaugueInfoPos.y + m_RTrsLeagueInfo.sizeDelta.y / 2f - m_RTrsHeaderInfo.sizeDelta.y / 3f;

		m_LocHdrInfoPosMin.x = m_GlHeaderInfoPosMin.x - m_GlLeaguePos.x;
		m_LocHdrInfoPosMin.y = m_GlHeaderInfoPosMin.y - m_GlLeaguePos.y;

		m_LocHdrInfoPosMax.x = m_GlHeaderInfoPosMax.x - m_GlLeaguePos.x;
		m_LocHdrInfoPosMax.y = m_GlHeaderInfoPosMax.y - m_GlLeaguePos.y;
	}

	/// <summary>
	/// Also fills the scroll here, in case a top arrived before the scroll was ready.
	/// </summary>
	void ScrollStart()
	{
		m_PlayerScroll.TryInit(this, m_ScrollOffset, 0);
		SetupScroll();
	}
	/// <summary>
	/// Runs for each row the scroll creates, so a click on any row reaches OnSelect.
	/// </summary>
	void Subscribe(GameObject gobj)
	{
		StatisticInfo sInfo = gobj.GetComponent<StatisticInfo>();
		sInfo.m_OnSelect += OnSelect;
	}

	/// <summary>
	/// Opens the player action bubble at the clicked row, using the player and guild data the row
	/// holds.
	/// </summary>
	void OnSelect(StatisticInfo statisticInfo)
	{
		GUIManager.m_Instance.ActionPanel.ShowActions(statisticInfo.RTransform, PnlActions.BubbleType.Everywhere,
			statisticInfo.PlayerId, statisticInfo.GuildId, statisticInfo.GuildType, statisticInfo.PlayerName, true, false);
		statisticInfo.SetupActionPanelData();
	}

	/// <summary>
	/// Called from both ScrollStart and OnTop and needs both the scroll and the data, so whichever
	/// finishes later fills the list.
	/// </summary>
	void SetupScroll()
	{
		if (!m_PlayerScroll.isInitialized() || m_TopItems == null)
		{
			return;    
		}

		m_RTrsHeaderInfo.anchoredPosition = m_LocHdrInfoPosMin;
		m_PlayerScroll.Setup(m_TopItems.Count, PrfUIUnsortBuffered.StatisticInfo, true);
	}

	/// <summary>
	/// The scroll reuses row objects, so each one is set up again for its index; the rank written
	/// into the item is index + 1, so index 0 becomes position 1.
	/// </summary>
	void OnElementChangeClbck(GameObject gameObject, int index)
	{
		StatisticInfo sInfo = gameObject.GetComponent<StatisticInfo>();
		if (sInfo != null && m_TopItems.Count > index)
		{
			m_TopItems[index].GetPlyerMeta().m_Position = index + 1;
			sInfo.SetupInfo(m_TopItems[index], m_SelectedType.GetStatType(), m_StatisticMetaType);
		}
	}

	/// <summary>
	/// Hides any open action bubble, since its row may have moved, and keeps the header attached to
	/// the table.
	/// </summary>
	void ScrollMove(float offset)
	{
		GUIManager.m_Instance.ActionPanel.Hide(true, false);
		CalcHeaderInfoPos();
	}

	/// <summary>
	/// Puts the header just above the first visible row, then clamps it to the league block. For
	/// example, a screen y of 1560 at scale 2 gives 780; adding 20 (half a 40-high row) and 10 (a
	/// third of the header) gives 810; taking away the league y of 500 gives 310, which lies inside
	/// [260, 340].
	/// </summary>
	void CalcHeaderInfoPos()
	{
		if (m_PlayerScroll.isInitialized() && m_TopItems != null && m_TopItems.Count > 0)
		{
			m_TempRTrs = m_PlayerScroll.GetFirstElement();
			if (m_TempRTrs != null)
			{
				m_TempPos = RectTransformUtility.WorldToScreenPoint(CameraTracker.m_Camera, m_TempRTrs.position);
				m_TempPos.x = m_LocHdrInfoPosMin.x;
				m_TempPos.y /= m_WinScale;
				m_TempPos.y += m_TempRTrs.sizeDelta.y / 2 + m_RTrsHeaderInfo.sizeDelta.y / 3;
				m_TempPos.y -= m_GlLeaguePos.y;
				m_TempPos.y = Mathf.Clamp(m_TempPos.y, m_LocHdrInfoPosMin.y, m_LocHdrInfoPosMax.y);
				m_RTrsHeaderInfo.anchoredPosition = m_TempPos;
			}
		}
	}

	protected override void OnBeforeAnyCloseOrHide()
	{
		base.OnBeforeAnyCloseOrHide();
		ReleaseToggles();
		HideGroups();
	}

	/// <summary>
	/// Arena and damage groups are only switched off because their toggles persist, while hero
	/// toggles and category buttons go back to the pool.
	/// </summary>
	void ReleaseToggles()
	{
		m_TglArenaGroup.SetAllTogglesOff();		
		m_TglDamageGroup.SetAllTogglesOff();
		ReleaseHeroes();
		ReleaseButtons();
	}

	void HideGroups()
	{

	}
	/// <summary>
	/// Clearing the list after returning each toggle stops the next InitHeroes from adding
	/// duplicates.
	/// </summary>
	void ReleaseHeroes()
	{
		m_TglHeroGroup.SetAllTogglesOff();
		
		for (int i = 0; i < m_CharToggles.Count; i++)
		{
			m_CharToggles[i].ClearForBuffer();
			PrefabsBuffer.LetPrefabGo(m_CharToggles[i].gameObject, null, false);
		}
		m_CharToggles.Clear();
	}
	
	/// <summary>
	/// The counterpart of InitButtons; the button list is emptied so the next enable starts fresh.
	/// </summary>
	void ReleaseButtons()
	{
		m_TgLeftPanel.SetAllTogglesOff();
		
		for (int i = 0; i < m_SelectionToggles.Count; i++)
		{
			m_SelectionToggles[i].ClearForBuffer();
			PrefabsBuffer.LetPrefabGo(m_SelectionToggles[i].gameObject, null, false);
		}

		m_SelectionToggles.Clear();
	}
}
}
