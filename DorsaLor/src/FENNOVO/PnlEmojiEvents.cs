/*
 * Shows incoming player emojis as a stack drawn from a fixed pool of entries. PlayerSentEmoji
 * takes a free entry, or recycles the oldest active one, and appends it. Each update hides entries
 * whose c_Time lifetime has run out and slides the rest up until the front entry reaches y 0.
 * Destroying the game manager returns every entry to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FENNOVO
{
	public class PnlEmojiEvents : MonoBehaviour, IUpdateble
	{
		const float m_MaxVelocity = 10000;
		const float c_Time = 5;

		public List<PlayerEmojiInfo> m_PlEmojiInfos;

		private bool m_Move = false;
		private float m_CurrVelocity;
		private List<PlayerEmojiInfo> m_AllEvents;
		private List<PlayerEmojiInfo> m_ActiveInfos = new List<PlayerEmojiInfo>();

		private bool m_Hidden = true;

		private bool m_Started = false;
		private bool m_Visible = false;

		void Awake()
		{
			m_AllEvents = new List<PlayerEmojiInfo>(m_PlEmojiInfos);
			GUIEventManager.AddGameManagerDestroyListener(GameManagerDestroy);

			GUIEventManager.m_OnPlayerSendEmojiClbck += PlayerSentEmoji;
		}

		void OnEnable()
		{
			m_Visible = true;
		}

		#region I updateble implementation

		void Start()
		{
			m_Started = true;
		}

		#endregion

		public virtual bool isInitialized()
		{
			return m_Started;
		}

		public virtual bool isUpdateAllowed()
		{
			return (isInitialized() && m_Visible && GUIManager.CanUpdateArenaGUI());
		}
			
		public void UpdateObject(float deltaTime)
		{
			// Active entries are in display order with equal lifetimes, so expiry checks stop at
			// the first one still alive. i and count step back after each removal to keep the
			// index valid.
			int count = m_ActiveInfos.Count;

			if (count > 0)
			{
				PlayerEmojiInfo info;
				float timeNow = Time.realtimeSinceStartup;
				for (int i = 0; i < count; i++)
				{
					info = m_ActiveInfos[i];
					if (timeNow > info.m_TimeToDisAppear)
					{
						m_ActiveInfos.Remove(info);
						m_AllEvents.Add(info);
						info.Hide(true);
						i--;
						count--;

						m_Move = true;
					}
					else
					{
						break;//for updation
					}
				}

				if (m_Move)
				{
					if (count > 0)
					{
						//most recent emoji
						info = m_ActiveInfos[0];

						// The front entry's y drives the slide: SmoothDamp moves it toward 0, and
						// the same delta is added to every active entry, keeping their spacing.
						float currPos = info.m_RTransform.anchoredPosition.y;
						if (currPos < -0.01)
						{
							float newPos = Mathf.SmoothDamp(currPos, 0, ref m_CurrVelocity, 0.005f, m_MaxVelocity, deltaTime);

							newPos = newPos - currPos;
							for (int i = 0; i < count; i++)
							{
								info = m_ActiveInfos[i];
								info.m_RTransform.anchoredPosition += Vector2.up * newPos;
							}
						}
						else
						{
							m_Move = false;
							return;
						}
					}
					else
					{
						m_Move = false;
					}
				}
			}
		}

		private void PlayerSentEmoji(GamePlayer player, byte emoji)
		{
			PlayerEmojiInfo info = AddPlayerEmoji();

			// Passes the expiry time, the new entry's index in the active list and the front
			// entry's current y.
			info.ShowInfo(player, emoji, Time.realtimeSinceStartup + c_Time, m_ActiveInfos.Count - 1, m_ActiveInfos[0].m_RTransform.anchoredPosition.y);
		}

		private PlayerEmojiInfo AddPlayerEmoji()
		{
			PlayerEmojiInfo emojiFromList;
			// With no free entry, the oldest active one is reused and the stack is set to slide.
			if (m_AllEvents.Count == 0)
			{
				emojiFromList = m_ActiveInfos[0];
				m_ActiveInfos.Remove(emojiFromList);
				m_Move = true;
			}
			else
			{
				emojiFromList = m_AllEvents[0];
				m_AllEvents.Remove(emojiFromList);
			}

			m_ActiveInfos.Add(emojiFromList);
			return emojiFromList;
		}

		#region IQuick hidden implementation

		public virtual void Hide(bool hide, bool animate = false)
		{
			if (m_Hidden == hide) { return; }
			m_Hidden = hide;

			gameObject.SetActive(!hide);
		}

		#endregion

		void OnDisable()
		{
			m_Visible = false;
		}

		private void GameManagerDestroy()
		{
			m_Move = false;
			m_ActiveInfos.Clear();
			m_AllEvents.Clear();
			for (int i = 0; i < m_PlEmojiInfos.Count; i++)
			{
				m_PlEmojiInfos[i].Hide(true);
				m_AllEvents.Add(m_PlEmojiInfos[i]);
			}
		}

		void OnDestroy()
		{
			GUIEventManager.RemoveGameManagerDestroyListener(GameManagerDestroy);
			GUIEventManager.m_OnPlayerSendEmojiClbck -= PlayerSentEmoji;
		}
	}
}
