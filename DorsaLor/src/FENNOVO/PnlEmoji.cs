/*
 * Runs the emoji button: clicking toggles the emoji list, and picking an emoji sends it through
 * the arena manager and starts a cooldown on the button. The panel forwards updates so the
 * button's cooldown advances. Cooldown length depends on how quickly the last sends came, tracked
 * in a small window of timestamps that resets when the game manager is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class PnlEmoji : MonoBehaviour, IUpdateble, ITutorialBlocker
	{
		/// <summary>
		/// How many recent sends the rate check compares.
		/// </summary>
		const int c_NumOfSteps = 3;
		static float m_ShortCooldown = 1;
		static float m_LongCooldown = 10;
		static float m_MinInterval = 5;

		public PnlEmojiList m_PnlEmojiList;
		public CooldownButton m_BtnEmoji;

		private int m_CurrStep;
		private float[] m_Timers;

		private bool m_Hidden = true;

		private bool m_Started = false;
		private bool m_Visible = false;

		/// <summary>
		/// Cooldown and interval values from CommonParameters replace the field defaults.
		/// </summary>
		void Awake()
		{
			GUIEventManager.AddGameManagerDestroyListener(GameManagerDestroy);
			m_ShortCooldown = CommonParameters.GetEmojiCooldownShort();
			m_LongCooldown = CommonParameters.GetEmojiCooldownLong();
			m_MinInterval = CommonParameters.GetEmojiInterval();

			m_PnlEmojiList.m_OnEmojiSelectClbck += EmojiSelect;
			m_BtnEmoji.m_OnBtnClickClbck += OpenEmojiPanel;
			m_BtnEmoji.Init();
			m_BtnEmoji.MakeAvailable();

			m_Timers = new float[c_NumOfSteps];
			ResetTimers();
		}

		private void ResetTimers()
		{
			for (int i = 0; i < m_Timers.Length; i++)
			{
				m_Timers[i] = 0;
			}

			m_CurrStep = 0;
		}

		void OnEnable()
		{
			m_Visible = true;
		}

		// Use this for initialization
		void Start()
		{
			m_Started = true;
		}

		private void OpenEmojiPanel(ComplexButton cbtn)
		{

			GUIManager.m_Instance.ButtonClick((allow) =>
			{
				if (allow)
				{
					if (m_PnlEmojiList.m_Hidden) { m_PnlEmojiList.Show(); }
					else { m_PnlEmojiList.Hide(true); }

				}
			}, false);

		}

		private void EmojiSelect(int set, byte emoji)
		{
			GUIManager.m_MyGameManager.m_ArenaManager.SendMessage_Emotion(emoji);
			ApplyCooldown();
		}

		/// <summary>
		/// Records the send time, and once c_NumOfSteps sends exist, compares the newest with the
		/// oldest. If the interval were 5 and sends came at 0, 2 and 4 s, 4 &lt; 5 gives the long
		/// cooldown. The window then shifts to [2, 4, 4], and the next send overwrites the last
		/// slot; sends before the window fills get the short cooldown.
		/// </summary>
		private void ApplyCooldown()
		{
			m_Timers[m_CurrStep] = Time.realtimeSinceStartup;
			m_CurrStep++;
			if (m_CurrStep >= c_NumOfSteps)
			{
				if (m_Timers[m_Timers.Length - 1] - m_Timers[0] < m_MinInterval)
				{
					m_BtnEmoji.SetCooldown(m_LongCooldown);
				}
				else
				{
					m_BtnEmoji.SetCooldown(m_ShortCooldown);
				}

				for (int i = 0; i < m_Timers.Length - 1; i++)
				{
					m_Timers[i] = m_Timers[i + 1];
				}

				m_CurrStep = m_Timers.Length - 1;
			}
			else
			{
				m_BtnEmoji.SetCooldown(m_ShortCooldown);
			}
		}

		#region IUpdateble implementation

		public virtual bool isInitialized()
		{
			return m_Started;
		}

		public virtual bool isUpdateAllowed()
		{
			return (isInitialized() && m_Visible);
		}

		public virtual void UpdateObject(float time)
		{
			if (m_BtnEmoji.isUpdateAllowed())
			{
				m_BtnEmoji.UpdateObject(time);
			}
		}
		#endregion

		public virtual void Hide(bool hide, bool animate = false)
		{
			if (m_Hidden == hide) { return; }
			m_Hidden = hide;

			if (m_Hidden)
			{
				m_PnlEmojiList.Hide(true);
			}

			gameObject.SetActive(!hide);
		}

		public void BlockForTutorial(bool off)
		{
			m_BtnEmoji.BlockForTutorial(off);
		}

		void OnDisable()
		{
			m_Visible = false;
		}

		private void GameManagerDestroy()
		{
			ResetTimers();
			m_BtnEmoji.MakeAvailable();
		}

		void OnDestroy()
		{
			GUIEventManager.RemoveGameManagerDestroyListener(GameManagerDestroy);
		}
	}
}
