/*
 * Builds the inbox page's list of mail rows and runs the claim flow for mail rewards. On enable it
 * pulls the messages to show from the player's mail, takes one buffered row per message and hooks
 * each row's claim event; on disable the rows go back to the buffer. A claim request shows a wait
 * overlay. The global claim-response event then hides the overlay, rebuilds the list from fresh
 * data and plays staggered resource animations for the attachments of the claimed message.
 * m_LastClaimedMessage carries that message from the request to the response.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Mail;

namespace FENNOVO
{
    public sealed class GUICanvasInbox : GUICanvasPage
    {
        [Header("List")]
        public SmartScroll m_InboxScroll;
        public RectTransform m_Header;
        public RectTransform m_MailsPlace;

        [Header("Header")]
        public Text m_SenderText;
        public Text m_TextText;
        public Text m_StatusText;

        /// <summary>
        /// Set by OnClaim and read once by ShowResAnimations, which nulls it. OnEnable also resets
        /// it, so a claim from an earlier visit is not animated.
        /// </summary>
        private MailMessage m_LastClaimedMessage;
        private List<MailMessage> m_Mails = new List<MailMessage>();
        /// <summary>
        /// Position handed to GUI3DWorld.CreateResourceAnimation for every resource animation this
        /// page plays.
        /// </summary>
        private readonly Vector2 m_DefaultAnimScrPos = new Vector2(0.95f, 0.95f);
        /// <summary>
        /// Row components currently parented under m_MailsPlace; each one holds an OnClaim
        /// subscription until ClearMails drops it.
        /// </summary>
        private List<InboxMailInfo> m_InboxMailInfos = new List<InboxMailInfo>();

        protected override void UpdateUIAfteScale()
        {
            base.UpdateUIAfteScale();
        }

        protected override void Awake()
        {
            // Assigned ahead of base.Awake, so any use of m_WType inside it already sees Inbox.
            m_WType = WindowType.Inbox;

            base.Awake();

            GUIEventManager.m_OnClaimRewardClbck += RewardClaimResponse;
        }

        public override void Localize()
        {
            m_SenderText.text = LocalizationManager.GetLocalization("win_inb_s");
            m_TextText.text = LocalizationManager.GetLocalization("win_inb_txt");
            m_StatusText.text = LocalizationManager.GetLocalization("win_am_s");
        }

        public override void UpdateContent()
        {
            base.UpdateContent();
        }

        /// <summary>
        /// Appends rows and never clears them itself, so callers run ClearMails first to avoid
        /// doubled rows and subscriptions. OnDisable does this before the next OnEnable, and
        /// RewardClaimResponse does it directly.
        /// </summary>
        private void SetupRegularScroll()
        {
            m_Mails = GameManager.GetGameManager().GetPlayerInfo().GetMyMail().GetMailsToShow();

            int attachmentsCount;
            foreach (MailMessage message in m_Mails)
            {
                // Only the two attachment-bearing types are cast to MailMessageWithAttachments;
                // every other type counts as zero attachments.
                switch (message.GetMessageType())
                {
                    case MailMessage.MessageType.RegularWithAttachments:
                        MailMessageWithAttachments regularMessageWithAttachments = message as MailMessageWithAttachments;
                        attachmentsCount = regularMessageWithAttachments.GetAttachments().Count;
                        break;
                    case MailMessage.MessageType.CustomMatchReward:
                        MailMessageWithAttachments customMatchRewardMessage = message as MailMessageWithAttachments;
                        attachmentsCount = customMatchRewardMessage.GetAttachments().Count;
                        break;
                    default:
                        attachmentsCount = 0;
                        break;
                }

                // Six or fewer attachments fit the one-row prefab and seven or more take the
                // two-row prefab: a count of 6 picks InboxMailInfo, a count of 7 picks
                // InboxMailInfoTwoRow.
                InboxMailInfo tempmail = PrefabBufferAdvanced.GetInstantiatedPrefab<InboxMailInfo>(attachmentsCount < 7 ? PrfUIUnsortBuffered.InboxMailInfo : PrfUIUnsortBuffered.InboxMailInfoTwoRow);
                tempmail.MailMessage = message;
                tempmail.GetComponent<RectTransform>().SetParentAndReset(m_MailsPlace);
                m_InboxMailInfos.Add(tempmail);
                tempmail.m_OnClaim += OnClaim;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            m_LastClaimedMessage = null;

            SetupRegularScroll();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            ClearMails();
        }

        private void ClearMails()
        {
            foreach (InboxMailInfo mail in m_InboxMailInfos)
            {
                // The claim delegate is nulled as well, so a row reused from the buffer by another
                // owner cannot call back into this page.
                PrefabsBuffer.LetPrefabGo(mail.gameObject);
                mail.m_OnClaim = null;
            }
            m_InboxMailInfos.Clear();
        }

        private void OnElementChangeClbck(GameObject gobj, int index)
        {
            InboxMailInfo mailInfo = gobj.GetComponent<InboxMailInfo>();
            if (mailInfo != null && m_Mails.Count > index)
            {
                mailInfo.MailMessage = m_Mails[index];
            }
        }

        private void SetupScroll()
        {
            m_Mails = GameManager.GetGameManager().GetPlayerInfo().GetMyMail().GetMailsToShow();
        }

        private void OnClaim(InboxMailInfo info)
        {
            m_LastClaimedMessage = info.MailMessage;
           
            // A nonzero error code is reported at once. On success the wait overlay stays up until
            // RewardClaimResponse switches it off.
            InstanceErrors err = GameManager.GetGameManager().GetPlayerInfo().GetMyMail().ClaimMailReward(info.MailMessage.GetId());
            if (err != 0)
            {
                GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(err), GUICanvasMessage.Kind.Normal);
            }
            else
            {
                GUIManager.m_Instance.SwitchWait(true, true);
            }
        }

        private void RewardClaimResponse(MailMessage message)
        {
            // While hidden, the page neither switches the overlay off nor rebuilds; it builds
            // fresh rows anyway on its next OnEnable.
            if (Hidden)
            {
                return;
            }

            GUIManager.m_Instance.SwitchWait(false, true);

            // Clearing first matters because SetupRegularScroll only appends rows.
            ClearMails();
            SetupRegularScroll();

            // Runs after the rebuild and relies on m_LastClaimedMessage having been set by
            // OnClaim.
            ShowResAnimations();
        }

        private void ShowResAnimations()
        {
            List<MailMessageAttachment> attachments = null;
            switch (m_LastClaimedMessage.GetMessageType())
            {
                case MailMessage.MessageType.RegularWithAttachments:
                    MailMessageWithAttachments regularMessageWithAttachments = m_LastClaimedMessage as MailMessageWithAttachments;
                    attachments = regularMessageWithAttachments.GetAttachments();
                    break;
                case MailMessage.MessageType.CustomMatchReward:
                    MailMessageWithAttachments customMatchRewardMessage = m_LastClaimedMessage as MailMessageWithAttachments;
                    attachments = customMatchRewardMessage.GetAttachments();
                    break;
            }

            // Each currency attachment starts its animation 0.6 s after the previous currency one,
            // while chests show at once and add no delay. For Crystals, Chest, Magic the starts
            // are 0 s, immediate, 0.6 s.
            float delay = 0f;

            if (attachments != null)
            {
                foreach (MailMessageAttachment attachment in attachments)
                {
                    switch (attachment.GetAttachmentType())
                    {
                        case MailMessageWithAttachments.AttachmentType.Crystals:
                            // The coroutine runs on the GameManager, so it is not stopped if this
                            // page's object is disabled before the delay ends.
                            GameManager.GetGameManager().StartCoroutine(ShowResAnimation(PriceType.Crystals, delay));
                            delay += 0.6f;
                            break;
                        case MailMessageWithAttachments.AttachmentType.Magic:
                            GameManager.GetGameManager().StartCoroutine(ShowResAnimation(PriceType.Magic, delay));
                            delay += 0.6f;
                            break;
                        case MailMessageWithAttachments.AttachmentType.Unics:
                            GameManager.GetGameManager().StartCoroutine(ShowResAnimation(PriceType.Unics, delay));
                            delay += 0.6f;
                            break;
                        case MailMessageWithAttachments.AttachmentType.Chest:
                            // A chest attachment whose value is not a DropChests.DropInfo shows
                            // nothing.
                            DropChests.DropInfo dropInfo = attachment.GetValue() as DropChests.DropInfo;
                            if (dropInfo != null)
                            {
                                GUIManager.m_Instance.ShowScrollChest(dropInfo, true);
                            }
                            break;
                    }
                }
            }

            m_LastClaimedMessage = null;
        }

        private System.Collections.IEnumerator ShowResAnimation(PriceType priceType, float delay)
        {
            yield return new WaitForSeconds(delay);

            ShowResAnimation(priceType);
        }

        private void ShowResAnimation(PriceType priceType)
        {
            // A null result means no animation object was made, and nothing is rotated.
            GameObject animObj = GUI3DWorld.CreateResourceAnimation(priceType, m_DefaultAnimScrPos, 0.45f);
            if (animObj != null)
            {
                Transform trsAnim = animObj.transform;
                Vector3 animEulers = trsAnim.localEulerAngles;
                // The x angle is kept; y is set to 0 and z to 45 degrees.
                animEulers.y = 0f;
                animEulers.z = 45f;
                trsAnim.localEulerAngles = animEulers;
            }
        }
    }
}
