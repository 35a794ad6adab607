using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DorsaLor.Info;


namespace FENNOVO
{
	//info about the ownership of a spell 
	public class TalScrollInfo : MonoBehaviour, IUpdateble, IBufferable, ILocalizable
	{

		//internal structure
		public RectTransform m_RTransform;
		public FlowerAnimation m_Glow;
		public Image m_Corners;
		public Image m_LevelBack;
		public Text m_Level;
		public Image m_SpellIcon;
		public RectTransform m_RTrsLevel;
		public Image m_ImgScrollPaper;
		public GameObject m_GrTimer;
		public Image m_TimerBar;
		public Text m_TimeLeft;
		public ProgressInfo m_ProgressInfo;
		public RectTransform m_RTrsScroll;
		public ComplexButton m_BtnScroll;
		public CashButton m_BtnSpeedUp;
		public Text m_CashBtnHeader;

		/// <summary>
		/// Length of the JustGotHero shine. Shine subtracts the time passed to UpdateObject, and
		/// once this drops below zero the card returns to its computed state.
		/// </summary>
		private const float c_TimeToShine = 3;

		public UnityAction<TalScrollInfo> m_OnShowScrollInfoClbck;
		public UnityAction<TalScrollInfo> m_OnTalentLearnSpeedUpClbck;


		//current state
		private float m_CurrShineTime = 0f;
		private ScrollState m_SState = ScrollState.None;
		private TalentBase m_Talent = null;
		public TalentBase Talent 
		{ 
			get {return m_Talent;} 
			private set { m_Talent = value; }
		}
		private HeroType m_HeroType;
		private BuildingType m_HeroBldType;
		/// <summary>
		/// One Price object is reused for the speed-up button. SetSpeedUpPrice overwrites its value
		/// whenever the shown countdown changes.
		/// </summary>
		private Price m_SpeedUpPrice = new Price (PriceType.Crystals, 666);

		private bool m_Started = false;
		private bool m_Visible = false;

		//sizing const
		private static Vector2 m_VTemp;
		/// <summary>
		/// These sizes are static and shared by every card. m_VTemp is a scratch vector that only
		/// SizeScroll uses.
		/// </summary>
		private static Vector2 m_VmallScroll = new Vector2(145, 172);
		private static Vector2 m_VBigScroll = new Vector2(166, 197);
		private static Vector2 m_VSmallLvlPos = new Vector2(-14, -16);
		private static Vector2 m_VSmallLevel = new Vector2(46, 53);
		private static Vector2 m_VBigLvlPos = new Vector2(-16, -16.5F);
		private static Vector2 m_VBigLevel = new Vector2(54, 62);
		private static int m_SmallLvl = 26;
		private static int m_BigLvl = 34;

		[NonSerialized]
		public long m_ResearchDone;		//time when the spell will be gained
		[NonSerialized]
		public int m_ResearchDuration;	//time of spell learning
		[NonSerialized]
		public int m_CurrTime = 0;
		[NonSerialized]
		public int m_PrevTime = 0;
		/// <summary>
		/// Set when SpeedUp is the first state a fresh or cleared card gets. The card then shows
		/// the speed-up button at once instead of the progress bar.
		/// </summary>
		private bool m_NeedToShowSpeedUpButton = false;

		//different states
		public enum ScrollState
		{
			None,
			NotAvailable,
			NoHeroButLearnt,
			NoHeroButLearntMax,
			Upgrade,
			SpeedUp,
			JustGotHero,
			Max
		}

		private void OnShowScrollInfo()
		{
			if (m_OnShowScrollInfoClbck != null) {
				m_OnShowScrollInfoClbck (this);
			}
		}

		private void OnTalentLearnSpeedUp()
		{
			if (m_OnTalentLearnSpeedUpClbck != null) {
				m_OnTalentLearnSpeedUpClbck (this);
			}
		}

		//set up refs
		private void Awake()
		{
			// Subscribed once for the object's lifetime. ClearForBuffer does not remove these, so
			// a pooled card keeps them.
			m_BtnScroll.m_OnBtnClickClbck += ScrollClick;
			m_BtnSpeedUp.m_OnBtnClickClbck += SpeedUp;

			m_ProgressInfo.OnEndCountingDownAction += OnEndCountingDown;
		}
			

		public void Localize()
		{
			m_CashBtnHeader.text = LocalizationManager.GetLocalization("win_spdup");
		}

		private void OnEnable()
		{
			m_Visible = true;	
		}

		private void Start()
		{
			m_Started = true;
		}
			
		/// <summary>
		/// talent must not be null. The view is redrawn only when the computed state differs from
		/// m_SState, so a reused card relies on ClearForBuffer resetting it to None.
		/// </summary>
		public void SetInfo(HeroType ht, TalentBase talent)
		{
			m_HeroType = ht;
			Talent = talent;
			m_HeroBldType = BuildingManager.GetBuildingType (m_HeroType);
			//set icon
			m_SpellIcon.sprite = GUIPool.m_Instance.GetElemImage(talent.TalentIco);
			//color
			m_Corners.color = GUIColors.GetRarenessColor(Talent.m_Rarity, GUIColors.RarenessFor.ScrollCorners);
			//lbl color
			m_LevelBack.color = GUIColors.GetRarenessColor (Talent.m_Rarity, GUIColors.RarenessFor.BgScrollLvl);
			UpdateInfo ();
		}

		//state of object according to spell info
		public void UpdateInfo(ScrollState forceState = ScrollState.None)
		{
			//actual performed scroll state
			ScrollState ret = ScrollState.None;

			//request for character talent info
			DorsaLor.Info.CharacterInfo chInfo = GUIManager.m_MyGameManager.m_LandLord.GetCharacter (m_HeroType);
			DorsaLor.Info.Scroll scroll = null;
			CommonParameters.UpgradeScrollInfo uScrollInfo = null;
			LearningTalent learningTalent = GUIManager.m_MyGameManager.m_LandLord.GetLearningTalent (m_Talent.m_TalentIntId);

			BuildingsInfo.BuildingInfoCommon binfo = BuildingsInfo.GetInfoMaxLevel (m_HeroBldType);
			// The cap depends on the talent rarity and the level in the max-level info of the
			// hero's building.
			int maxLevel = CommonParameters.GetScrollsInfo ().GetBuildingTalentLevelsInfo ().GetMaxTalentLevel (m_Talent.m_Rarity, binfo.m_Level);

			int lvl = 0;

			ScrollsInfo sinfo = null;

			if (chInfo != null) {	//have a hero - take a talent scroll from character
				sinfo = chInfo.GetPublicInfo ().GetScrollsInfo ();
			} else {	//no hero - take info from my land lord which has some other logic
				sinfo = GUIManager.m_MyGameManager.m_LandLord.GetScrollInfo (m_HeroType);
			}
				
			if (sinfo != null) {	//talent possibility is create
				scroll = sinfo.GetScroll (Talent.m_TalentIntIdStr);
				if (scroll != null) {   //have scroll
                    lvl = scroll.GetLevel();   //lvl of scroll
					if (chInfo != null) {	//have a hero which means the talent is ready or inlearning queue
						if (lvl < maxLevel)	{	//not max yet
							// uScrollInfo is set only below max level, and the Upgrade, SpeedUp
							// and NoHeroButLearnt branches below dereference it.
							uScrollInfo = CommonParameters.GetScrollsInfo().GetUpgradeScrollsInfo().GetScrollInfoForNextLevel(m_Talent.m_Rarity, lvl);
							//need to upgrade
							if (learningTalent != null && learningTalent.GetFinishTime () > 0) {	//learning
								ret = ScrollState.SpeedUp;		
							} else {	//not learning, need to
								ret = ScrollState.Upgrade;	
							}		
						} else { //already max
							ret = ScrollState.Max;	
						}	
					} else {	//no hero yet but the scroll is available
						if (lvl < maxLevel)	{	//not max yet
							uScrollInfo = CommonParameters.GetScrollsInfo().GetUpgradeScrollsInfo().GetScrollInfoForNextLevel(m_Talent.m_Rarity, lvl);
							ret = ScrollState.NoHeroButLearnt;
						} else { //already max
							ret = ScrollState.NoHeroButLearntMax;	
						}
					} 
				} else { //no scroll
					ret = ScrollState.NotAvailable;
				}
			} else {	//not available
				ret = ScrollState.NotAvailable;
			}

			// Keeps the computed state so JustGotHero can choose between a progress bar and a full
			// bar.
			ScrollState tureState = ret;

			//now check if we want to force state
			#region check Forced state
			//if force override everything and its a active scroll than set a shining option
			if (forceState == ScrollState.JustGotHero) {
				if (ret == ScrollState.Upgrade || ret == ScrollState.Max) {
					// JustGotHero replaces only Upgrade or Max, and only for a default talent.
					if (TalentsManager.isTalentDefault (m_HeroType, m_Talent.m_TalentIntId)) {	//if its default talent - then it was never on list and should be shown as NEW!
						ret = forceState;	
					}
				}
			}
			#endregion

			//set new state
			if (ret != m_SState) {
				// m_SState is None only before the first fill or after ClearForBuffer.
				if (m_SState == ScrollState.None && ret == ScrollState.SpeedUp) {	//need to wait a bit - wait a bit
					m_NeedToShowSpeedUpButton = true;
				}
				m_SState = ret;	//set as it is

				// States without a hero are drawn in grayscale, and any other state clears the
				// material.
				if (m_SState == ScrollState.NotAvailable || 
					m_SState == ScrollState.NoHeroButLearnt ||
					m_SState == ScrollState.NoHeroButLearntMax) {	//mat
					m_SpellIcon.material = PrefabManager.GetGrayscaleMat ();	
					m_ImgScrollPaper.material = PrefabManager.GetGrayscaleMat ();
				} else {	//default material
					m_SpellIcon.material = null;	
					m_ImgScrollPaper.material = null;	
				}
				//rest of the properties depend on the state
				SetLevel (lvl);	
				switch (m_SState) {
				case ScrollState.NotAvailable:
					m_ProgressInfo.Hide (true);
					m_Glow.Hide (true);	//hide shine
					m_GrTimer.SetActive (false);
					m_SpellIcon.color = GUIColors.DEFAULT;
					m_BtnSpeedUp.Hide (true);
					SizeScroll (true);
					break;
				case ScrollState.NoHeroButLearnt:	//no hero but ready
					m_ProgressInfo.Hide (false);
					m_Glow.Hide (true);	//hide shine
					m_GrTimer.SetActive (false);
					m_SpellIcon.color = GUIColors.DEFAULT;
					m_BtnSpeedUp.Hide (true);

					m_ProgressInfo.SetProgress (scroll.GetCount (), uScrollInfo.GetScrolls());
				
					SizeScroll (true);
					break;
				case ScrollState.JustGotHero:	//shines for some time
					m_CurrShineTime = c_TimeToShine;
					m_ProgressInfo.Hide (false);
					m_Glow.ShowAnimation (GUIColors.GetRarenessColor (Talent.m_Rarity, GUIColors.RarenessFor.ScrollHighlight));
					m_GrTimer.SetActive (false);
					m_SpellIcon.color = GUIColors.DEFAULT;
					m_BtnSpeedUp.Hide (true);
					if (tureState == ScrollState.Upgrade) {
						m_ProgressInfo.SetProgress (scroll.GetCount (), uScrollInfo.GetScrolls());
					} else {
						m_ProgressInfo.SetMaxProgress();
					}
					SizeScroll (true);
					break;
				case ScrollState.Upgrade:
					m_ProgressInfo.Hide (false);
					m_Glow.Hide (true);	//hide shine
					m_GrTimer.SetActive (false);
					m_SpellIcon.color = GUIColors.DEFAULT;
					m_BtnSpeedUp.Hide (true);
					m_ProgressInfo.SetProgress (scroll.GetCount (), uScrollInfo.GetScrolls());
					SizeScroll (true);
					break;
				case ScrollState.SpeedUp:
					// learningTalent is non-null here, because SpeedUp is only chosen when it
					// exists.
					m_ResearchDone = learningTalent.GetFinishTime ();
					m_ResearchDuration = uScrollInfo.GetTime();

					// Forces SetTime at the end of this case to redraw the text, bar and price.
					m_PrevTime = -1;
					if (m_NeedToShowSpeedUpButton) {//if need to show speedup button
						m_NeedToShowSpeedUpButton = false;
						OnEndCountingDown();
					} else {
						m_ProgressInfo.SetProgress (m_ProgressInfo.Value, scroll.GetCount (), uScrollInfo.GetScrolls());
					}
					m_Glow.ShowAnimation (GUIColors.GetRarenessColor (Talent.m_Rarity, GUIColors.RarenessFor.ScrollHighlight));
					m_GrTimer.SetActive (true);
					m_SpellIcon.color = GUIColors.NON_INTER;
					// SpeedUp is the only state that uses the big scroll and level sizes.
					SizeScroll (false);
					SetTime ();
					break;
				case ScrollState.NoHeroButLearntMax:
				case ScrollState.Max:
					m_ProgressInfo.Hide(false);
					m_Glow.Hide (true);	//hide shine
					m_GrTimer.SetActive (false);
					m_SpellIcon.color = GUIColors.DEFAULT;
					m_BtnSpeedUp.Hide (true);
					m_ProgressInfo.SetMaxProgress();
					SizeScroll (true);
					break;
				default:
					break;
				}
			}
		}

		private void SetLevel(int level)
		{
			m_Level.text = level.ToString ();
			// A level of 0 hides the level badge.
			m_LevelBack.gameObject.SetActive (level > 0);
		}

		public void JustGotHero()
		{
			UpdateInfo (ScrollState.JustGotHero);
		}

		//change scroll image sizes
		private void SizeScroll(bool small)
		{
			if (small) {
				m_VTemp = m_RTrsScroll.sizeDelta;
				m_VTemp.x = m_VmallScroll.x;
				m_VTemp.y = m_VmallScroll.y;
				m_RTrsScroll.sizeDelta = m_VTemp;

				m_VTemp = m_RTrsLevel.anchoredPosition;
				m_VTemp.x = m_VSmallLvlPos.x;
				m_VTemp.y = m_VSmallLvlPos.y;  
				m_RTrsLevel.anchoredPosition = m_VTemp;

				m_VTemp = m_RTrsLevel.sizeDelta;
				m_VTemp.x = m_VSmallLevel.x;
				m_VTemp.y = m_VSmallLevel.y;
				m_RTrsLevel.sizeDelta = m_VTemp;
				m_Level.fontSize = m_SmallLvl;
			} else {
				m_VTemp = m_RTrsScroll.sizeDelta;
				m_VTemp.x = m_VBigScroll.x;
				m_VTemp.y = m_VBigScroll.y;
				m_RTrsScroll.sizeDelta = m_VTemp;

				m_VTemp = m_RTrsLevel.anchoredPosition;
				m_VTemp.x = m_VBigLvlPos.x;
				m_VTemp.y = m_VBigLvlPos.y;  
				m_RTrsLevel.anchoredPosition = m_VTemp;

				m_VTemp = m_RTrsLevel.sizeDelta;
				m_VTemp.x = m_VBigLevel.x;
				m_VTemp.y = m_VBigLevel.y;
				m_RTrsLevel.sizeDelta = m_VTemp;
				m_Level.fontSize = m_BigLvl;
			}
		}

		//clicked on the scroll - show info about it
		private void ScrollClick(ComplexButton cbtn)
		{
			GUIManager.m_Instance.ButtonClick((bool allow) =>
			{
				if (allow)
				{
					OnShowScrollInfo();
				}
			}, true);
		}

		//clicked on a Speed Up btn
		private void SpeedUp(ComplexButton cbtn)
		{
			GUIManager.m_Instance.ButtonClick((bool allow) =>
			{
				if (allow)
				{
					OnTalentLearnSpeedUp ();
				}
			}, true);
		}

		//updating
		public bool isInitialized()
		{
			return m_Started;
		}

		public bool isUpdateAllowed()
		{
			return (isInitialized() && m_Visible);
		}

		/// <summary>
		/// Does nothing until Start has run, or while the object is disabled.
		/// </summary>
		public void UpdateObject(float time)
		{
			if (!isUpdateAllowed())
			{
				return;
			}
			if (m_SState == ScrollState.SpeedUp) {
				SetTime ();	//update timelef
			} else if (m_SState == ScrollState.JustGotHero) {
				Shine (time);
			}
			m_Glow.UpdateObject(time);
		}

		//set time to learn
		private void SetTime()
		{
			// The finish time and server time must share units. For example, 1000 - 940 gives 60
			// left.
			m_CurrTime = (int)(m_ResearchDone - ServerTime.GetServerTime());
			if (m_CurrTime != m_PrevTime) {	//if need to update only when tvalue changed
				m_PrevTime = m_CurrTime;
				m_TimeLeft.text = LocalizationManager.GetTimeLocalization (SunnyFunctions.ConvertTimeToLongSingleForm (m_PrevTime));

				//timer bar
				m_TimerBar.fillAmount = Mathf.Clamp01((float)m_PrevTime/ (float)m_ResearchDuration);

				SetSpeedUpPrice ();
			}

			// Once past the finish time the state is recomputed on every tick. The card stays in
			// SpeedUp until learning no longer reports a finish time.
			if (m_CurrTime < 0) {
				UpdateInfo(ScrollState.None);
			}
		}

		//gold price to speedup
		private void SetSpeedUpPrice()
		{
			int price = 0;
			// Negative remaining time gives a price of 0.
			if (m_PrevTime >= 0) {	//calc only positive time
				price = CommonParameters.GetPriceForTime (m_PrevTime);
			}
			m_SpeedUpPrice.m_Value = price;
			m_BtnSpeedUp.SetInfo (m_SpeedUpPrice);
		}

		//shining for some time
		private void Shine(float time)
		{
			m_CurrShineTime -= time;
			// Recomputing with None yields a state other than JustGotHero, so the view redraws.
			if (m_CurrShineTime < 0) {
				UpdateInfo (ScrollState.None);	//back to normal state
			} 
		}

		//clen all refs and data
		public void ClearForBuffer()
		{
			m_BtnScroll.BlockForTutorial (false);
			m_BtnSpeedUp.BlockForTutorial (false);
			// With the state at None, the next SetInfo redraws everything and a first SpeedUp
			// shows the button at once.
			m_SState = ScrollState.None;
			m_PrevTime = -1;
			m_OnShowScrollInfoClbck = null;
			m_OnTalentLearnSpeedUpClbck = null;

			m_RTransform.position = Vector3.zero;
			m_RTransform.localScale = Vector3.one;
			m_RTransform.rotation = Quaternion.identity;
		}

		/// <summary>
		/// Runs when the progress countdown ends, and directly on a card's first SpeedUp.
		/// </summary>
		private void OnEndCountingDown()
		{
			m_ProgressInfo.Hide (true);
			m_BtnSpeedUp.Hide (false);
		}

		private void OnDisable()
		{
			m_Visible = false;
		}
	}
}
