/*
 * A bubble panel for a talent that is either being learned or finished learning. Show fills in the
 * name, icon and header. In the Learning state it also looks up the hero's scroll to get the
 * research duration and sets a first speed-up price. UpdateObject runs only while Learning and
 * refreshes the time left, progress fill and price each time the remaining second changes. The
 * speed-up and learn-next buttons go through GUIManager.ButtonClick. When allowed, they run the
 * caller's callback or open the Talents window, then hide the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using FENNOVO;
using DorsaLor.Info;

namespace FENNOVO
{
	public class PnlTalentLearning : PnlBubble, IUpdateble
	{

		public bool Visible{ get{ return m_Visible;} protected set{m_Visible = value;} }

		public Text m_TalName;
		public GameObject m_GrTime;
		public Image m_IcoTalent;
		public Image m_TalProgress;
		public Text m_TimeToLearned;

		public GameObject m_GrSpeedUp;
		public Text m_LblSPdUp;
		public CashButton m_BtnSpeedUp;
		public TextButton m_BtnLearnNext;

		private bool m_Started = false;
		private bool m_Visible = false;

		private TalentLearningButton.LearnState m_LState;
		private TalentBase m_Talent;
		/// <summary>
		/// Server time at which research ends; the seconds remaining are this value minus
		/// ServerTime.GetServerTime().
		/// </summary>
		private long m_ResearchDone = -1;
		private long m_ResearchDuration;
		private int m_CurrTime = -1;
		private int m_PrevTime = -1;
		private Price m_Price;

		private UnityAction m_Callback;

		private string m_Learning;
		private string m_LearningComplete;

		protected override void Awake()
		{
			base.Awake ();
			m_Price = new Price (PriceType.Crystals, 0);

			m_BtnSpeedUp.m_OnBtnClickClbck += SpeedUp;
			m_BtnLearnNext.m_OnBtnClickClbck += LearnNext;
		}

		public override void Localize()
		{
			m_LblSPdUp.text = LocalizationManager.GetLocalization ("win_spdup");
			m_Learning = LocalizationManager.GetLocalization ("w_pl_rw");
			m_LearningComplete = LocalizationManager.GetLocalization ("w_pl_re");

			m_BtnLearnNext.SetText(LocalizationManager.GetLocalization("w_pl_ln"));
		}

		protected override void OnEnable()
		{
			Visible = true;
		}

		protected override void Start ()
		{
			m_Started = true;
		}

		#region IUpdateble implementation
		public virtual bool isInitialized()
		{
			return m_Started;
		}

		public virtual bool isUpdateAllowed()
		{
			return isInitialized() && m_Visible && m_LState == TalentLearningButton.LearnState.Learning;
		}

		public virtual void UpdateObject( float time )
		{
			// Remaining whole seconds, truncated to int; the value turns negative once the end
			// time has passed.
			m_CurrTime = (int)(m_ResearchDone - ServerTime.GetServerTime ());

			// Skips repeats within the same second and anything after the end time, so text and
			// price change at most once per new second.
			if (m_PrevTime != m_CurrTime && m_CurrTime >= 0) {
				m_PrevTime = m_CurrTime;

				m_TimeToLearned.text = LocalizationManager.GetTimeLocalization(m_PrevTime);

				// The fill shows the fraction still remaining, so it shrinks: 30 of 120 seconds
				// left gives 0.25.
				m_TalProgress.fillAmount = (float)m_PrevTime/(float)m_ResearchDuration;

				SetSpeedUpPrice ();
		
		
			}
		}

		private void SetSpeedUpPrice()
		{
			// The price uses a fresh server-time read rather than m_PrevTime.
			m_Price.m_Value = CommonParameters.GetPriceForTime (
				(int)(m_ResearchDone - ServerTime.GetServerTime ()));
			
			m_BtnSpeedUp.SetInfo(m_Price);
		}
		#endregion

		public void Show( RectTransform pivot,
			TalentLearningButton.LearnState lstate,
			TalentBase talent,
			UnityAction callback,
			long reserachDone)
		{
			// A null talent leaves the panel as it was.
			if (talent == null)
				return;
			
			Hide (false, false);

			m_LState = lstate;
			m_Talent = talent;
			m_ResearchDone = reserachDone;
			m_Callback = callback;

			// Only new-spell talents set the name; other kinds keep the previous text.
			TalentNewSpell talNewSpell = m_Talent as TalentNewSpell;

			if (talNewSpell != null) {
				m_TalName.text = LocalizationManager.GetSpellLocalization (talNewSpell.m_SpellType);
			}

			m_IcoTalent.sprite = GUIPool.m_Instance.GetElemImage (m_Talent.TalentIco);	

			switch(m_LState){
			
				case TalentLearningButton.LearnState.Learning:
					m_Header.text = m_Learning;
					m_GrTime.SetActive(true);
					m_GrSpeedUp.SetActive(true);
					// Values are cleared and the times set to -1, so the first UpdateObject tick
					// always differs and writes new values.
					m_TimeToLearned.text = null;
					m_TalProgress.fillAmount = 0;
					m_CurrTime = -1;
					m_PrevTime = -1;
				
					DorsaLor.Info.CharacterInfo chr =	GUIManager.m_MyGameManager.m_LandLord.GetCharacter( talent.m_HeroType);
				
					ScrollsInfo scrolls = chr.GetPublicInfo().GetScrollsInfo ();

					Scroll scroll = scrolls.GetScroll (m_Talent.m_TalentIntIdStr);

					// The duration comes from the upgrade entry for the talent's rarity and the
					// scroll's next level.
					CommonParameters.UpgradeScrollInfo upgradeInfo = CommonParameters.GetScrollsInfo ().GetUpgradeScrollsInfo ().
						GetScrollInfoForNextLevel (m_Talent.m_Rarity, scroll.GetLevel ());
								
					m_ResearchDuration = upgradeInfo.GetTime();

					SetSpeedUpPrice();

				break;

				case TalentLearningButton.LearnState.LearnComplete:
					m_Header.text =  m_LearningComplete;
					m_GrTime.SetActive(false);
					m_GrSpeedUp.SetActive(false);
					m_TimeToLearned.text = null;
					m_TalProgress.fillAmount = 0;
					m_CurrTime = -1;
					m_PrevTime = -1;
					m_ResearchDuration = 0;
				break;
			}

			SetPosition(pivot);
		}


		void SpeedUp(ComplexButton cbtn)
		{
			GUIManager.m_Instance.ButtonClick(delegate(bool allow) {
				if( allow )
				{
					if( m_Callback!=null )
					{
						m_Callback();
					}

					Hide( true );
				}
			}, true);
		}

		void LearnNext(ComplexButton ctbn)
		{
			GUIManager.m_Instance.ButtonClick(delegate(bool allow) {
				if( allow )
				{
					GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene( false, GUICanvasWindow.WindowType.Talents, true, false, false, true );
					Hide( true );
				}
			}, true);
		}

		protected override void SetPosition( RectTransform rtrs )
		{
			m_RtrsToAttach = rtrs;
			m_Content.position = rtrs.position;
		}

		protected override void OnDisable()
		{
			Visible = false;
			// Dropping the callback on disable keeps a later speed-up from running an old one.
			m_Callback = null;
		}
	}
}
