/*
 * Keeps a text bubble pinned above a followed transform on screen. Show stores the parent scale
 * provider, the message and the target, unhides the object and positions it. SetPosition has to be
 * called again whenever the target or camera moves; it does nothing while hidden or after
 * OnDisable has dropped the target.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class DialogueBubble : MonoBehaviour
    {
        public Text m_Message;
        public RectTransform m_RTransform;

        [NonSerialized]
        public bool m_Hidden = true;

        private ICanParentScale m_Parent;
        private Vector3 m_ScreenCoords;
        private Transform m_TrsToFollow;
        private const float c_Object_Height = 3f;
        private Vector3 m_FollowUpNorm;
        private float m_Temp;

        public void SetMessage(string text)
        {
            m_Message.text = text;
        }

        private void Awake() { }

        public void Show(ICanParentScale parent, Transform trs, string mess, bool animate = false)
        {
            m_Parent = parent;
            m_Message.text = mess;
            m_TrsToFollow = trs;
            m_FollowUpNorm = m_TrsToFollow.up.normalized;

            Hide(false, animate);
            SetPosition();
        }

        public void SetPosition()
        {
            if (m_Hidden || m_TrsToFollow == null)
                return;

            m_ScreenCoords = CameraTracker.m_Camera.WorldToScreenPoint(m_TrsToFollow.position + m_FollowUpNorm * c_Object_Height);

            // Screen pixels are divided by the parent's scale to get canvas units, then clamped: x
            // between half the bubble width and the parent width minus that half, y between 0 and
            // the parent height minus the bubble height. With width 800 and a bubble 200 wide, x
            // stays within 100..700.
            m_ScreenCoords.x /= m_Parent.GetScale();
            m_ScreenCoords.y /= m_Parent.GetScale();

            m_ScreenCoords.x = Mathf.Clamp(m_ScreenCoords.x, m_RTransform.sizeDelta.x / 2f, m_Parent.GetWidth() - m_RTransform.sizeDelta.x / 2f);
            m_ScreenCoords.y = Mathf.Clamp(m_ScreenCoords.y, 0, m_Parent.GetHeight() - m_RTransform.sizeDelta.y);

            m_RTransform.anchoredPosition = m_ScreenCoords;
        }

        public void Hide(bool hide, bool animate = false)
        {
            // A call with the current state returns early, so SetActive runs only on a change.
            if (m_Hidden == hide)
                return;

            m_Hidden = hide;
            gameObject.SetActive(!hide);
        }

        private void OnDisable() { m_TrsToFollow = null; }
    }
}
