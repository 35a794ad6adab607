/*
 * Shows one scroll quest task as a single text, with the task and progress joined by a space, plus
 * a status image that uses the complete or not-complete sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class ScrollQuestTaskInfo : MonoBehaviour
    {
        public Text m_Task;
        public Image m_TaskStatusImage;
        public Sprite m_CompleteSprite;
        public Sprite m_NotCompleteSprite;

        private string m_TaskText;
        private string m_ProgressText;
        
        private void Start()
        {

        }

        public void SetTask(string text)
        {
            m_TaskText = text;
            SetFullTask();
        }

        public virtual void SetProgress(string text)
        {
            m_ProgressText = text;
            SetFullTask();
        }

        /// <summary>
        /// Both setters rebuild the whole line, so either can be called first; a part that is not
        /// set yet shows as empty, leaving only the other text and the space.
        /// </summary>
        private void SetFullTask()
        {
            m_Task.text = m_TaskText + " " + m_ProgressText;
        }

        public void SetComplete(bool complete)
        {
            m_TaskStatusImage.sprite = complete ? m_CompleteSprite : m_NotCompleteSprite;
            // Setting a state also makes the image visible again after
            // SetCompleteImageVisible(false).
            SetCompleteImageVisible(true);
        }

        public void SetCompleteImageVisible(bool state)
        {
            m_TaskStatusImage.gameObject.SetActive(state);
        }
    }
}
