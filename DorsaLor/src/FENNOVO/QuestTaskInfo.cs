/*
 * Drives one task row in a quest panel: SetTask_New stores the quest, task and task info, then
 * fills in the localized description, the complete/not-complete icons and a progress counter. Mail
 * binding and mail confirmation tasks get extra handling, where one slot shows either an arrow
 * button or a countdown text. A click on the arrow button is passed to m_OnTaskArrowClickClbck
 * with this row as the argument. ShowTimer and ShowArrowButton read the stored task, so
 * SetTask_New has to run before them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DorsaLor.Quests.PlayerTasks;
using DorsaLor.Quests;
using DorsaLor.Quests.Info;
using DorsaLor.Quests.Tasks;
using DorsaLor.Quests.Info.ScrollTask;
using System;

namespace FENNOVO
{
	public class QuestTaskInfo : MonoBehaviour
	{
		public Text m_Task;
		public Image m_Complete;
		public Image m_NotComplete;
        public Text m_Progress;

        public IcoTextButton_New m_BtnArrow;
        public Text m_Timer;

		TaskBase m_TaskBase;
        public TaskBase TaskBase
        {
            get { return m_TaskBase; }
            private set { m_TaskBase = value; }
        }

		BaseTaskInfo m_TaskInfo;
		public BaseTaskInfo TaskInfo
		{
			get { return m_TaskInfo; }
			private set { m_TaskInfo = value; }
		}

		QuestBase m_Quest;
		public QuestBase Quest 
		{
			get { return m_Quest; }
			private set { m_Quest = value; }
		}


        bool m_isMailConfirmTask = false;
        public bool isMailConfirmTask
        {
            get
            {
                return m_isMailConfirmTask;
            }

            private set
            {
                m_isMailConfirmTask = value;
            }
        }
        bool m_isMailBindTask = false;
        
                
        /// <summary>
        /// Listener set by the owner; it receives this row, so the owner can read Quest, TaskBase
        /// and TaskInfo from it. If it is left null, clicks do nothing.
        /// </summary>
        public UnityAction<QuestTaskInfo> m_OnTaskArrowClickClbck;
        void OnTaskArrowClick()
        {
            if (m_OnTaskArrowClickClbck != null)
                m_OnTaskArrowClickClbck(this);
        }  

        private void Awake()
        {
            if (m_BtnArrow != null)
            {           
                m_BtnArrow.m_OnBtnClickClbck += ArrowClick;
            }
        }

        private void ArrowClick(ComplexButton cbtn)
        {
            OnTaskArrowClick();
        }
		
        public void SetTask_New(QuestBase quest, TaskBase task, BaseTaskInfo info)
		{
            m_Quest = quest;
			m_TaskBase = task;
			m_TaskInfo = info;

			string textTask = LocalizationManager.GetTaskShortDescriptionLocalization(info);
			SetTask(textTask);
			SetComplete(task.IsCompleted());

            string progress = string.Empty;
			if (info.HasProgress)
			{
				// Shows current over required, e.g. progress 3 with 10 required gives "3/10";
				// tasks without progress get an empty string, which clears the old text.
				progress = task.Progress.ToString() + "/" + info.Required.ToString();
			}
			SetProgress(progress);

            ShowMailButtons(task);
		}

        void ShowMailButtons(TaskBase task)
        {
			TaskBindEmail bindMail = task as TaskBindEmail;
			TaskConfirmEmail confirmEmail = task as TaskConfirmEmail;

            // The confirmation check comes first, so a task that matches both types counts as a
            // confirmation task; for mail tasks the two flags end up opposite, and for other tasks
            // both are false.
            if (bindMail != null || confirmEmail != null)
            {
                if (confirmEmail != null)
                {
                    isMailConfirmTask = true;
                    m_isMailBindTask = false;
                }
                else
                {
                    isMailConfirmTask = false;
                    m_isMailBindTask = true;
                }

                // Completed mail tasks hide both the arrow and the timer. An incomplete bind task
                // shows the arrow, while an incomplete confirmation task keeps the arrow and timer
                // as they were, for ShowTimer or ShowArrowButton to set.
                if (task.IsCompleted()) {
                    m_BtnArrow.Hide(true);
                    m_Timer.gameObject.SetActive(false);
                }
                else
                {
                    if (m_isMailBindTask)
                    {
                        m_BtnArrow.Hide(false);
                        m_Timer.gameObject.SetActive(false);
                    }
                    else
                    {
                    }
                }

            } else {

                isMailConfirmTask = false;
                m_isMailBindTask = false;

                m_BtnArrow.Hide(true);
                m_Timer.gameObject.SetActive(false);
            }
        }

        public void ShowTimer(string time)
        {
            // Does nothing for a completed task, so a finished row never gets its timer back; the
            // arrow is hidden because it shares the slot with the timer.
            if (m_TaskBase.IsCompleted()) return;

            m_BtnArrow.Hide(true);
            m_Timer.gameObject.SetActive(true);
            m_Timer.text = time;
        }

        public void ShowArrowButton()
        {
            if (m_TaskBase.IsCompleted()) return;

            m_BtnArrow.Hide(false);
            m_Timer.gameObject.SetActive(false);
        }

		void SetTask(string text)
		{
			m_Task.text = text;
		}

        void SetProgress(string text)
        {
            m_Progress.text = text;
        }

		void SetComplete(bool complete)
		{
			m_Complete.enabled = complete;
			m_NotComplete.enabled = !complete;
		}
	}
}
