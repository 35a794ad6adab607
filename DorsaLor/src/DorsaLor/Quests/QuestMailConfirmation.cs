/*
 * Tracks an email confirmation quest through three states (None, Binded, Confirmed), derived from
 * the summed progress of its tasks. The state is recomputed after Init and after every task
 * completion. It decides whether CheckMailState asks the server for the current status and whether
 * SendConfirmationMail sends a mail through the request manager.
 */
using SimpleJSONExt;
using System;
using UnityEngine;
using DorsaLor.Info;
using DorsaLor.Quests.Info;
using DorsaLor.Quests.PlayerTasks;
using DorsaLor.Quests.Tasks;

namespace DorsaLor.Quests
{
    public class QuestMailConfirmation : QuestBase
    {
        public enum MailQuestState
        {
            None,
            Binded,
            Confirmed
        }

        /// <summary>
        /// Starts at None and is changed only by CheckState.
        /// </summary>
        private MailQuestState m_MailQuestState = MailQuestState.None;

        public QuestMailConfirmation(QuestCommonInfo info, QuestStatus status, PlayerInfo playerInfo, QuestCompleteSubscriber subscriber) :
                base(info, status, playerInfo, subscriber)
        {

        }

        public MailQuestState GetMailQuestState()
        {
            return m_MailQuestState;
        }

        protected override void OnTaskComplete(TaskBase task)
        {
            // Base handling, including subscriber notification, runs before the state is
            // recomputed, so subscribers still see the previous mail state.
            base.OnTaskComplete(task);
            CheckState();
        }

        public override void Init()
        {
            base.Init();
            CheckState();
        }

        private void CheckState()
        {
            var progress = 0;

            for (var i = 0; i < Tasks.Count; i++)
            {
                progress += Tasks[i].Progress;
            }

            // A sum of 0 gives None, 1 gives Binded and 2 gives Confirmed; any other sum leaves
            // the state unchanged. For example, two tasks each at progress 1 sum to 2, which gives
            // Confirmed.
            switch (progress)
            {
                case 0:
                    m_MailQuestState = MailQuestState.None;
                    break;
                case 1:
                    m_MailQuestState = MailQuestState.Binded;
                    break;
                case 2:
                    m_MailQuestState = MailQuestState.Confirmed;
                    break;
            }
        }

        public void CheckMailState()
        {
            // A Confirmed quest needs no further checks; None and Binded ask the server for the
            // current status.
            switch (m_MailQuestState)
            {
                case MailQuestState.None:
                case MailQuestState.Binded:
                    SendRequestToCheck();
                    break;
            }
        }

        public void SendConfirmationMail()
        {
            switch (m_MailQuestState)
            {
                // A mail is sent only in the Binded state.
                case MailQuestState.None:
                    break;
                case MailQuestState.Binded:
                    PlayerInfo.GameManager.m_RequestManager.SendConfirmationMail(QuestInfo.QuestId);
                    break;
                case MailQuestState.Confirmed:
                    break;
            }
        }

        private void SendRequestToCheck()
        {
            PlayerInfo.GameManager.m_RequestManager.CheckMailQuestStatus(QuestInfo.QuestId);
        }
    }
}
