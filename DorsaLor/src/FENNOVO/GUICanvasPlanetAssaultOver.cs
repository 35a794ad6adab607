/*
 * End-of-assault result window. GiveData stores rating, outcome and loot; OnEnable hides the
 * rewards and home button, places the button by outcome, and starts a coroutine that spawns a 3D
 * Victory or Defeat title, waits for its show delay, then reveals the content. Exiting removes the
 * titles, closes the window and later returns to the planet.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DorsaLor.Scripts;

namespace FENNOVO
{
	public class GUICanvasPlanetAssaultOver : GUICanvasFloat
	{
		public TextButton m_BtnHome;
		public Text m_LblTotalDamage;
		public Text m_Damage;

		public GameObject m_GrRewardData;

		public GameObject m_GrRating;
		public Text m_RaitingAmount;

		public GameObject m_GrMagic;
		public Text m_MagicAmount; 

		public GameObject m_GrShowels;
		public Text m_ShowelAmount;

		private const float c_HideTime = 1.5f;
		/// <summary>
		/// On defeat the home button sits at bottom center; on victory it sits 125 units left of
		/// the bottom-right corner. Both are 25 units up.
		/// </summary>
		private static Vector2 m_DefeatHomePos = new Vector2(0f, 25f);
		private static Vector2 m_VictoryHomePos = new Vector2(-125f, 25f);
		private static Vector2 m_DefeatHomeAnchors = new Vector2(0.5f, 0f);
		private static Vector2 m_VictoryHomeHomeAnchors = new Vector2(1f, 0f);

		private GameObject m_Title;        
		private GameObject m_TitleLabel;
		/// <summary>
		/// Stays true until GiveData sets it; OnEnable, HideContent and the title choice all read
		/// it.
		/// </summary>
		private bool m_isVictory = true;

		protected override void Awake()
		{
			m_WType = WindowType.PlanetAssaultOver;
			base.Awake();
		
			m_BtnHome.onClick.AddListener(OnBtnExit);
		}

		public override void Localize()
		{ 
			base.Localize();

			m_BtnHome.SetText(LocalizationManager.GetLocalization("win_continue")); 
			m_LblTotalDamage.text = LocalizationManager.GetLocalization("win_ao_td");
		}

		public override void GiveData(params object[] obj)
		{
			// The payload is positional: [0] int rating, [1] bool victory, [2] int magic, [3]
			// float progress, [4] byte. Each is unboxed, so a boxed int at [4] would throw
			// InvalidCastException.
			int rating = (int)obj[0];
			m_isVictory = (bool)obj[1];
			SetRating(rating);
			SetLoot((int)obj[2],(float)obj[3],(byte)obj[4]);
		}
		private void SetRating(int rating)
		{
			bool exist = rating > 0;
			m_GrRating.SetActive(exist);
			if (exist)
			{ 
				m_RaitingAmount.text = rating.ToString();
			}  
		}  

		private void SetMagic(int magic)
		{ 
			bool exist = magic > 0;
			m_GrMagic.SetActive(magic > 0);
			if (exist)
			{  
				m_MagicAmount.text = magic.ToString();
			}  
		} 
		private void SetShowels()
		{
			int showels = 0;
			// Shovels are computed only on victory, so a defeat always hides that group.
			if (m_isVictory)
			{
				showels = ArenaManager.GiveEnergyForArena(GUIManager.m_MyGameManager.m_LandLord);
			}

			bool exist = showels > 0;
			m_GrShowels.SetActive(exist);
			if (exist)
			{   
				m_ShowelAmount.text = showels.ToString();
			} 
		}
		private void SetDamage(float normValue)
		{
			int value = ElementBase.RoundFloatPercentage(normValue); 
			m_Damage.text = (value.ToString()).GetConcatString("%");
		} 
		private void SetLoot(int stolenMagic, float progress, int starsCount)
		{
			SetMagic(stolenMagic);
			SetShowels(); 
			SetDamage(progress);
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			// Content stays hidden until the title animation's show delay has passed.
			HideContent(true);

			// Only a victory starts the player's victory animation; OnDisable stops it again.
			if (m_isVictory)
			{
				GamePlayer player = GUIManager.m_MyGameManager.m_MyPlayer;
				if (player != null)
				{
					player.m_MobAnimation.PlayVictoryAnimationActive();
				}

				m_BtnHome.m_RTransform.anchorMin = m_VictoryHomeHomeAnchors;
				m_BtnHome.m_RTransform.anchorMax = m_VictoryHomeHomeAnchors;
				m_BtnHome.m_RTransform.anchoredPosition = m_VictoryHomePos;
			}
			else
			{
				m_BtnHome.m_RTransform.anchorMin = m_DefeatHomeAnchors;
				m_BtnHome.m_RTransform.anchorMax = m_DefeatHomeAnchors;
				m_BtnHome.m_RTransform.anchoredPosition = m_DefeatHomePos;
			}

			StartCoroutine(WaitAndShowTitle());
		}

		private IEnumerator WaitAndShowTitle()
		{
			// ShowAnimation must run first because it creates m_Title and m_TitleLabel, which
			// Show3dTitle positions after the wait.
			AutoRemovableAnimation remAnim = ShowAnimation();
			yield return new WaitForSeconds(remAnim.m_ShowDelay);
			HideContent(false);
			Show3dTitle();
		}

		private void Show3dTitle()
		{
			// Victory uses (0.5, 0.3) and 0.17, defeat uses (0.5, 0.35) and 0.19; the title and
			// label get identical placement and rotation so they stay aligned.
			GUI3DWorld.PutGameObjectInFrontOfTheCamera(m_Title, new Vector2(0.5f, m_isVictory ? 0.3f : 0.35f), m_isVictory ? 0.17f : 0.19f, false);
			m_Title.transform.localEulerAngles = new Vector3(10f, -168f, 1.5f);

			GUI3DWorld.PutGameObjectInFrontOfTheCamera(m_TitleLabel, new Vector2(0.5f, m_isVictory ? 0.3f : 0.35f), m_isVictory ? 0.17f : 0.19f, false);
			m_TitleLabel.transform.localEulerAngles = new Vector3(10f, -168f, 1.5f);
		}

		private AutoRemovableAnimation ShowAnimation()
		{
			// The label prefab key is the Victory or Defeat enum name joined by "_" to the short
			// language code, giving one label prefab per language.
			string labelKey = null;
			if (m_isVictory)
			{
				labelKey = PrefabPlayerClient.Victory.GetStringFromEnum();
				labelKey = labelKey.GetConcatString("_",PlayerPrefsHelper.GetLanguageShort());

				m_Title = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.Victory, true);
				m_TitleLabel = PrefabManager.GetClientOnlyPrefab(labelKey);
			}
			else
			{
                labelKey = PrefabPlayerClient.Defeat.GetStringFromEnum();
				labelKey = labelKey.GetConcatString("_",PlayerPrefsHelper.GetLanguageShort());

				m_Title = PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.Defeat, true);
				m_TitleLabel = PrefabManager.GetClientOnlyPrefab(labelKey);
			}


			return m_Title.GetComponent<AutoRemovableAnimation>();
		}

		private void HideContent(bool hide)
		{
			// Rewards only ever show on victory; the home button follows the hide flag in either
			// case.
			m_GrRewardData.SetActive(m_isVictory && !hide);
			m_BtnHome.Hide(hide);
		}

		protected override void OnBtnExit()
		{
			GUIManager.m_Instance.ButtonClick((bool allow) =>
				{
					if (allow)
					{
						// Each title is removed through its AutoRemovableAnimation and its
						// reference is cleared, so a later exit skips it.
						if (m_Title != null)
						{
							AutoRemovableAnimation aAnim = m_Title.GetComponentInChildren<AutoRemovableAnimation>();
							aAnim.RemoveWithAnimation();
							m_Title = null;
						}
						if (m_TitleLabel != null)
						{
							AutoRemovableAnimation aAnim = m_TitleLabel.GetComponentInChildren<AutoRemovableAnimation>();
							aAnim.RemoveWithAnimation();
							m_TitleLabel = null;
						}

						Close(true);
						// Runs on GUIManager's instance so the wait continues even if Close
						// deactivates this window and stops its coroutines.
						GUIManager.m_Instance.StartCoroutine(Home());
					}
				}, true);
		}

		private IEnumerator Home()
		{
			yield return new WaitForSeconds(c_HideTime);
			// Returns to the planet only if the arena still reports game over after the 1.5 s
			// wait.
			if (GUIManager.m_MyGameManager.m_ArenaManager.m_GameOver)
			{
				GameManager.SReturnToPlanet();
			}
		}

		protected override void OnBackground()
		{

		}

		protected override void OnDisable()
		{
			base.OnDisable();

			GamePlayer player = GUIManager.m_MyGameManager.m_MyPlayer;
			if (player != null)
			{
				player.m_MobAnimation.StopVictoryAnimationActive();
			}
		}
	}
}
