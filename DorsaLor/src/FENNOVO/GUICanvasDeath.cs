/*
 * Runs the death window for the local player. While the player is dead it shows the grave group
 * with the resurrect time, death count and accumulated penalty. Once the player is alive it hides
 * that group, stops refreshing and returns to the previous window. Opening the window forces a
 * refresh, and each tick refreshes again while the refresh flag is set. A permitted resurrect
 * click asks for the cemetery and locks the button for two seconds, counted down during refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class GUICanvasDeath : GUICanvasWindow
	{
		public GameObject	m_GrToGrave;
		public Text			m_SmashText;
		public Text			m_ResText;
		public Text			m_PenText;
    
		public Text			m_DeathCountText;
		public Text			m_DeathPenaltyText;
		public Text			m_DeathTimeText;

		private float		m_RessurectTime;
		private int			m_DeathsCount;
		private int			m_DeathsPenalty;

		private float		m_GraveBlockTime;
		private bool		m_isGraveLocked;
		private bool		m_GraveGroupStatus;

		/// <summary>
		/// Stays true while the player is dead, so every tick redraws; cleared only when the player
		/// is found alive.
		/// </summary>
		private bool		m_UpdateData = true;

		protected override void Awake()
		{
			m_WType = WindowType.Death;
			base.Awake();
		}
	
		public override void Localize()
		{
			m_SmashText.text = LocalizationManager.GetLocalization(LocalizeConstants.WIN_DK_DEFAULT);
			m_ResText.text = LocalizationManager.GetLocalization(LocalizeConstants.WIN_D_RES);
			m_PenText.text = LocalizationManager.GetLocalization(LocalizeConstants.WIN_D_PEN);
		}

		// Запускается при открытии окна.
		protected override void OnEnable()
		{
			m_UpdateData = true;

			UpdateGrave();
			UpdateRessurectButton();
		}

		//Всегда вызывается при активном окне
		public override void UpdateObject(float time)
		{
			// A revival or death since the last refresh leaves the grave group out of step with
			// the player, so this forces a redraw.
			if(GUIManager.m_MyGameManager.m_MyPlayer.IsDead() != m_GraveGroupStatus)
			{
				m_UpdateData = true;
			}

			if(!m_UpdateData)
				return;

			UpdateGrave();
			UpdateRessurectButton();
		}

		public void SetupWindow(HeroType heroType)
		{
			if(heroType != HeroType.Count)
			{
				// The key is WIN_DK plus "_" and the hero type's enum name; HeroType.Count selects
				// the default text instead.
				m_SmashText.text = LocalizationManager.GetLocalization(LocalizeConstants.WIN_DK + "_" + StringBuffer.GetStringFromEnum(heroType));
			}
			else
			{
				m_SmashText.text = LocalizationManager.GetLocalization(LocalizeConstants.WIN_DK_DEFAULT);
			}
		}

		void UpdateGrave()
		{
			if(GUIManager.m_MyGameManager.m_MyPlayer.IsDead())
			{
				SwitchGraveGroup(true);
			
				float duration;
				// Fills the resurrect time, death count and per-death penalty fields; false means
				// no timer data.
				if(GUIManager.m_MyGameManager.GetDeathInfo(GUIManager.m_MyGameManager.m_MyPlayer,
				                                           out m_RessurectTime, out duration, out m_DeathsCount, out m_DeathsPenalty))
				{
					SwitchDeathTimer(true);
					LocalizationManager.GetTimeLocalization((long)m_RessurectTime);
					m_DeathTimeText.text = LocalizationManager.GetTimeLocalization((long)m_RessurectTime);
				
					m_DeathCountText.text = m_DeathsCount.ToString();
					// Shows count times penalty, e.g. 3 deaths with a penalty of 10 give "+" and
					// the time text for 30.
					m_DeathPenaltyText.text = "+" + LocalizationManager.GetTimeLocalization(m_DeathsCount * m_DeathsPenalty);
				}
				else
				{
					SwitchDeathTimer(false);
				}
			}
			else
			{
				m_UpdateData = false;
				SwitchGraveGroup(false);
				CloseAndOpenPrev(true);
			}
		}
	
		void UpdateRessurectButton()
		{
			if(!m_isGraveLocked)
				return;

			// The lock lasts until Time.deltaTime sums reach the block time, then the button
			// unlocks.
			if(m_GraveBlockTime > 0)
			{
				m_GraveBlockTime -= Time.deltaTime;
			}
			else
			{
				LockGraveBtn(false);
			}
		}

		void SwitchDeathTimer(bool on)
		{
		}

		void SwitchGraveGroup(bool status)
		{		
			// Skips SetActive when the group already shows the requested state.
			if(m_GraveGroupStatus == status)
				return;

			m_GraveGroupStatus = status;
			m_GrToGrave.gameObject.SetActive(status);
		}

		void LockGraveBtn(bool lc)
		{
			if(lc)
			{
				m_GraveBlockTime = 2f;
			}
			else
			{
				m_GraveBlockTime = 0;
			}
	
			m_isGraveLocked = lc;
		}

		/// <summary> По нажатии на кнопку "Воскреснуть" происходит ресс у смолла. </summary>
		void GraveClick(ComplexButton cbtn)
		{
			// The lambda runs with the answer from ButtonClick; the button locks only when
			// allowed.
			GUIManager.m_Instance.ButtonClick((bool allow) =>
			{
				if(allow)
				{
					GUIManager.m_MyGameManager.m_MyPlayer.AskForCemetry();
					
					// блокирует кнопку "Воскреснуть"
					LockGraveBtn(true);
				}
			}, true);

		}
	}
}
