/*
 * Shows one inbox mail. Assigning MailMessage fills the sender, title, body and claim label, and
 * builds reward widgets for the attachments under the reward panel. Pooled widgets are tracked in
 * one list, and plain wrapper panels made for hero and badge rewards are tracked in a second list.
 * Clean returns the first to the buffer, destroys the second and clears the texts, and it runs
 * whenever the component is disabled. The claim button reports back through m_OnClaim, passing
 * this component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Mail;

namespace FENNOVO {

	public class InboxMailInfo : MonoBehaviour {

		public UnityEngine.UI.Text m_From;
		public UnityEngine.UI.Text m_Title;
		public UnityEngine.UI.Text m_Message;
		public TextButton m_ClaimBtn;
		/// <summary>
		/// Rewards panel.
		/// </summary>
		public RectTransform m_RewardPanel;
		public UnityEngine.Events.UnityAction<InboxMailInfo> m_OnClaim;

		MailMessage m_MailMessage;
		List<Transform> m_Rewards = new List<Transform>();
		/// <summary>
		/// Wrapper panels for hero and badge rewards are created with new GameObject, so Clean
		/// destroys them instead of returning them to the buffer.
		/// </summary>
		List<Transform> m_Substrates = new List<Transform>();

		public MailMessage MailMessage
		{
			get { return m_MailMessage; }
			set { SetInfo(value); }
		}

		/// <summary>
		/// Hooks the claim button to OnClaim before any message is set.
		/// </summary>
		protected void Awake()
		{
			m_ClaimBtn.Init();
			m_ClaimBtn.m_OnBtnClickClbck += OnClaim;
		}

		/// <summary>
		/// None gives null, so the caller keeps the current title. Raw uses the title as it is.
		/// Locals treats it as a localization key.
		/// </summary>
		string GetRegularTitle(MailMessage msg)
		{
			switch (msg.GetTextInfoType())
			{
				case MailMessage.TextInfoType.None:
					return null;
				case MailMessage.TextInfoType.Raw:
					return msg.GetTitle();
				case MailMessage.TextInfoType.Locals:
					return LocalizationManager.GetLocalization(msg.GetTitle());
				default:
					return null;
			}
		}

		string GetRegularText(MailMessage msg)
		{
			switch (msg.GetTextInfoType())
			{
				case MailMessage.TextInfoType.None:
					return null;
				case MailMessage.TextInfoType.Raw:
					return msg.GetText();
				case MailMessage.TextInfoType.Locals:
					return LocalizationManager.GetLocalization(msg.GetText());
				default:
					return null;
			}
		}

		void Clean()
		{
			m_MailMessage = null;
			m_Title.text = string.Empty;
			m_Message.text = string.Empty;

			foreach (var item in m_Rewards)
			{
				PrefabsBuffer.LetPrefabGo(item.gameObject);
			}

			foreach (var item in m_Substrates)
			{
				Destroy(item.gameObject);
			}

			m_Rewards.Clear();
			m_Substrates.Clear();
		}

		void OnDisable()
		{
			Clean();
		}

		/// <summary>
		/// Earlier rewards are not removed here; they are released only when Clean runs on disable.
		/// Both attachment branches use the cast result without a null check, so these message
		/// types must be MailMessageWithAttachments. Any other message type fills only the claim
		/// label and the sender.
		/// </summary>
		void SetInfo(MailMessage mailMessage)
		{
			m_MailMessage = mailMessage;
			switch (mailMessage.GetMessageType())
			{
				case MailMessage.MessageType.RegularWithAttachments:

					MailMessageWithAttachments mwa = mailMessage as MailMessageWithAttachments;

					SetAttachments(mwa.GetAttachments());

					string title = GetRegularTitle(mwa);
					string text = GetRegularText(mwa);
					if (title != null)
					{
						m_Title.text = title;
					}
					if (text != null)
					{
						m_Message.text = text;
					}
					break;
				case MailMessage.MessageType.CustomMatchReward:

					MailMessageWithAttachments mwa2 = mailMessage as MailMessageWithAttachments;

					SetAttachments(mwa2.GetAttachments());

					m_Title.text = LocalizationManager.GetLocalization("win_inb_custom_h");
					m_Message.text = LocalizationManager.GetLocalization("win_inb_custom_m");

					break;
			}

			m_ClaimBtn.SetText(LocalizationManager.GetLocalization("w_claim"));
			m_From.text = LocalizationManager.GetLocalization("win_inb_fu");
		}

		void SetAttachments(List<MailMessageAttachment> attachments)
		{
			// Sorts the caller's list in place, and that order decides the order in which widgets
			// are added to the panel.
			attachments.Sort();

			RectTransform panel;
			for (int i = 0; i < attachments.Count; i++)
			{
				switch (attachments[i].GetAttachmentType())
				{
					case MailMessageWithAttachments.AttachmentType.Crystals:
						ResourceInfo ri = GetResourceInfoPrefab(m_RewardPanel);
						
						ri.SetInfo(PriceType.Crystals, (int)attachments[i].GetValue());
						m_Rewards.Add(ri.transform);
						break;
					case MailMessageWithAttachments.AttachmentType.Magic:

						ResourceInfo ri2 = GetResourceInfoPrefab(m_RewardPanel);
						ri2.SetInfo(PriceType.Magic, (int)attachments[i].GetValue());
						m_Rewards.Add(ri2.transform);
						break;
					case MailMessageWithAttachments.AttachmentType.Unics:

						ResourceInfo ri3 = GetResourceInfoPrefab(m_RewardPanel);
						ri3.SetInfo(PriceType.Unics, (int)attachments[i].GetValue());
						m_Rewards.Add(ri3.transform);
						break;
					case MailMessageWithAttachments.AttachmentType.Hero:
						// The hero button sits centered in its own new panel, which is then
						// parented to the reward panel and tracked as a substrate.
						panel = new GameObject("panel", typeof(RectTransform)).GetComponent<RectTransform>();
						CharButton cb = GetHeroInfoPrefab(panel);

						// The value's string form is parsed into a HeroType.
						HeroType type = EnumHelper.ParseEnum<HeroType>(attachments[i].GetValue().ToString());

						//Substrate
						panel.SetParent(m_RewardPanel, false);

						cb.GiveData(type, string.Empty);
						m_Rewards.Add(cb.m_RTransform);
						m_Substrates.Add(panel);

						cb.m_RTransform.localScale = Vector3.one * 0.95f;
						break;
					case MailMessageWithAttachments.AttachmentType.Badge:
						panel = new GameObject("panel", typeof(RectTransform)).GetComponent<RectTransform>();
						
						PlayerBadgeInfo pbi = PlayerBadgeInfo.GetAndSetupPlayerBadgeInfo(panel, (int)attachments[i].GetValue());

						//Substrate
						panel.SetParent(m_RewardPanel, false);

						// The badge can come back null. The wrapper panel is tracked either way,
						// so Clean still destroys it.
						if (pbi != null)
							m_Rewards.Add(pbi.RectTransform);
						m_Substrates.Add(panel);

						break;
					case MailMessageWithAttachments.AttachmentType.Builders:

						// Adds one icon per builder, so a value of 3 adds three builder icons. A
						// chest adds a single icon whatever its value.
						for (int j = 0; j < (int)attachments[i].GetValue(); j++)
						{
							IconHolder ih1 = GetMailAttachIconHolder(m_RewardPanel);
							ih1.SetIcon(GUIPool.m_Instance.m_IcoBuilder);
							m_Rewards.Add(ih1.m_RTransform);
						}
						break;
					case MailMessageWithAttachments.AttachmentType.Chest:
						IconHolder ih = GetMailAttachIconHolder(m_RewardPanel);
						ih.SetIcon(GUIPool.m_Instance.m_IcoChest);
						m_Rewards.Add(ih.m_RTransform);
						break;
				}
			}
		}

		void OnClaim(ComplexButton button)
		{
			// The claim goes through the manager's button-click handler. m_OnClaim fires only when
			// that handler passes allow as true and a listener is set.
			GUIManager.m_Instance.ButtonClick((allow) =>
			{
				if (allow && m_OnClaim != null)
					m_OnClaim(this);
			}, true);
		}

		/// <summary>
		/// Each helper takes an instance from the prefab buffer, reparents it with a reset, sets
		/// scale 1 and a zero anchored position, and makes sure it is active.
		/// </summary>
		public ResourceInfo GetResourceInfoPrefab(RectTransform parent)
		{
			ResourceInfo pi = PrefabBufferAdvanced.GetInstantiatedPrefab<ResourceInfo>(PrfUIUnsortBuffered.MailResourceInfo);
			pi.m_RTransform.SetParentAndReset(parent);
			pi.m_RTransform.localScale = Vector3.one;
			pi.m_RTransform.anchoredPosition = Vector2.zero;

			if (!pi.gameObject.activeSelf)
				pi.gameObject.SetActive(true);

			return pi;
		}

		public CharButton GetHeroInfoPrefab(RectTransform parent)
		{
			CharButton pi = PrefabBufferAdvanced.GetInstantiatedPrefab<CharButton>(PrfUIUnsortBuffered.BtnChar);
			pi.m_RTransform.SetParentAndReset(parent);
			pi.m_RTransform.localScale = Vector3.one;
			// Center anchors place the button in the middle of its wrapper panel.
			pi.m_RTransform.anchorMax = Vector2.one / 2f;
			pi.m_RTransform.anchorMin = Vector2.one / 2f;
			pi.m_RTransform.anchoredPosition = Vector2.zero;
			pi.Hide(false);

			return pi;
		}

		public IconHolder GetMailAttachIconHolder(RectTransform parent)
		{
			IconHolder pi = PrefabBufferAdvanced.GetInstantiatedPrefab<IconHolder>(PrfUIUnsortBuffered.MailAttachIcon);
			pi.m_RTransform.SetParentAndReset(parent);
			pi.m_RTransform.localScale = Vector3.one;
			pi.m_RTransform.anchoredPosition = Vector2.zero;

			if (!pi.gameObject.activeSelf)
				pi.gameObject.SetActive(true);

			return pi;
		}
	}
}
