using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Network;

namespace FENNOVO
{
	/// <summary>
	/// Queue indicator attached to the current window: shown while the player waits in a queue
	/// (alone or with the party), with the time spent waiting.
	/// </summary>
	public class GUIRequestManager : MonoBehaviour, IAttachable, IUpdateble
	{
		public RectTransform m_RTransform;
		public GameObject m_GrQueue;
		public Text m_QueueTime;

		private ICanParentScale m_Parent;

		private bool m_Started = false;
		private bool m_Visible = false;

		private int m_PrevTime = -1;

		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		void Start()
		{
			m_Started = true;
		}

		void OnEnable()
		{
			m_Visible = true;
			m_PrevTime = -1;
		}

		#region IUpdateble implementation
		public virtual bool isInitialized()
		{
			return m_Started;
		}

		public virtual bool isUpdateAllowed()
		{
			return isInitialized() && m_Visible;
		}

		public virtual void UpdateObject(float time)
		{
			RequestManager.QueueInfo queue = null;
			GameManager gm = GUIManager.m_MyGameManager;
			if (gm != null && gm.m_RequestManager != null)
			{
				queue = gm.m_RequestManager.GetQueueInfo();
			}

			bool inQueue = queue != null && RequestManager.IsInQueue(queue.m_State);
			if (m_GrQueue != null && m_GrQueue.activeSelf != inQueue)
			{
				m_GrQueue.SetActive(inQueue);
			}
			if (!inQueue)
			{
				m_PrevTime = -1;
				return;
			}

			// Whole seconds since the queue was entered, redrawn only when they change.
			int waited = Mathf.Max(0, (int)(Time.realtimeSinceStartup - queue.m_QueueStartTime));
			if (waited == m_PrevTime)
				return;

			m_PrevTime = waited;
			if (m_QueueTime != null)
				m_QueueTime.text = LocalizationManager.GetTimeLocalization(waited);
		}
		#endregion

		#region IAttachable implementation
		public void SetParent(ICanParentScale parent)
		{
			if (m_Parent != parent && m_Parent != null)
			{
				m_Parent.RemoveAttachable(this);
			}

			m_Parent = parent;
			m_Parent.AddAttachable(this);

			m_RTransform.SetParent(m_Parent.GetRTransform(), false);
			m_RTransform.SetAsLastSibling();

			gameObject.SetActive(true);
		}

		public void ForceHide(ICanParentScale parent)
		{
			// Only the current parent may hide it.
			if (m_Parent != parent)
				return;

			gameObject.SetActive(false);
		}
		#endregion

		void OnDisable()
		{
			m_Visible = false;
		}
	}
}
