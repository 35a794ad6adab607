/*
 * Shows a panel of emoji buttons and reports the chosen emoji through m_OnEmojiSelectClbck.
 * Enabling the panel builds the buttons from a prefab, but only the first time, because the set
 * number stays fixed after that. Choosing an emoji, or any click or drag on the background, hides
 * the panel again.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using UnityEngine.Events;

namespace FENNOVO
{
	public class PnlEmojiList : MonoBehaviour
	{
		public RectTransform m_RTransform;
		public RectTransform m_Content;
		public PnlBack m_Background;
		/// <summary>
		/// Called with the set number and the one-based emoji id; it stays silent while unassigned.
		/// </summary>
		public UnityAction<int,byte> m_OnEmojiSelectClbck;

		/// <summary>
		/// Starts at -1 so the first SetupList call always differs from set 0 and builds the
		/// buttons.
		/// </summary>
		private int m_EmojiSet = -1;
		public bool m_Hidden = true;

		private void OnEmojiSelect(int set, byte id)
		{
			if (m_OnEmojiSelectClbck != null)
			{
				m_OnEmojiSelectClbck(set, id);
			}
		}

		public void OnEmojiSelect(byte id)
		{
			if (m_OnEmojiSelectClbck != null)
			{
				m_OnEmojiSelectClbck(m_EmojiSet, id);
			}
		}

		/// <summary>
		/// Background clicks and the start, move and end of a drag all close the panel.
		/// </summary>
		private void Awake()
		{
			m_Background.onClick.AddListener(BackTouchClbck);
			m_Background.m_OnBeginDragClbck += BackTouchClbck;
			m_Background.m_OnDragClbck += BackTouchClbck;
			m_Background.m_OnEndDragClbck += BackTouchClbck;
		}

		private void OnEnable()
		{
			SetupList();
		}

		public void Show()
		{
			Hide(false);
		}
        
        protected virtual void BackTouchClbck()
		{
			Hide(true);
		}

		public virtual  void Hide(bool hide, bool animate = false)
		{
			// Repeated calls with the same state do nothing, so the panel is not toggled twice.
			if (m_Hidden == hide)
			{
				return;
			}

			m_Hidden = hide;
			gameObject.SetActive(!hide);
		}

		private void SetupList()
		{
			// With the set fixed at 0, later enables skip the build and no duplicate buttons are
			// added.
			int emojiSet = 0;
			byte emojiCount = 5;
			if (m_EmojiSet != emojiSet)
			{
				m_EmojiSet = emojiSet;
				
				GameObject prefab = PrefabManager.LoadUnsortedPrefab(PrfUIUnsortBuffered.BtnEmoji) as GameObject;
				
				GameObject newEmoji = null;
				RectTransform emojiRect = null;
				EmojiButton emojiButton = null;

				int i;

				for (i = 0; i < emojiCount; i++)
				{
					if (prefab != null)
					{
						newEmoji = Object.Instantiate(prefab);
					
						emojiRect = newEmoji.transform as RectTransform;

						emojiButton = newEmoji.GetComponent<EmojiButton>();
						// Ids run 1 to 5, and each button gets the matching hotkey name, Emoji1 to
						// Emoji5.
						emojiButton.SetInfo((byte)(i + 1));
						emojiButton.m_OnBtnClickClbck += EmojiClick;
						var hkey = emojiButton.GetComponent<HotKeyInfo>();
						hkey.m_Keys.Add("Emoji" + (i + 1));
						hkey.CheckIfWork();
						emojiRect.SetParent(m_Content, false);
					}
				}
			}
			
		}

		private void EmojiClick(ComplexButton cbtn)
		{
			EmojiButton btn = cbtn as EmojiButton;
			if (btn != null)
			{
				OnEmojiSelect(m_EmojiSet, btn.m_Id);
			}
			Hide(true);
		}
	}
}
