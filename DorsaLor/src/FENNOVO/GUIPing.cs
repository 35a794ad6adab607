using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	/// <summary>
	/// Latency to the game server, shown in the planet and explore windows: the value in
	/// milliseconds, coloured by GUIColors.GetLatencyColor.
	/// </summary>
	public class GUIPing : MonoBehaviour, IAttachable, IUpdateble
	{
		public RectTransform m_RTransform;
		public Text m_PingValue;
		public Graphic m_PingIco;

		private ICanParentScale m_Parent;

		private bool m_Started = false;
		private bool m_Visible = false;
		private bool m_Hidden = true;

		private int m_PrevLatency = -1;

		private void Awake()
		{
			// Kept across scene loads so SetParent can move it into each scene's window.
			DontDestroyOnLoad(gameObject);
		}

		void Start()
		{
			m_Started = true;
		}

		void OnEnable()
		{
			m_Visible = true;
			m_PrevLatency = -1;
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
			// Without a connection to the server the last value stays.
			if (UnnyNet.m_UnnyInstance == null || UnnyNet.m_ServerPlayer == null)
				return;

			int latency = UnnyNet.m_UnnyInstance.GetLatencyToServer();
			// Redrawn only when the value changes.
			if (latency == m_PrevLatency)
				return;

			m_PrevLatency = latency;
			if (m_PingValue != null)
				m_PingValue.text = StringBuffer.GetConcatString(latency.ToString(), LocalizationManager.c_MSec);
			if (m_PingIco != null)
				m_PingIco.color = GUIColors.GetLatencyColor(latency);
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

			Hide(false);
		}

		public void ForceHide(ICanParentScale parent)
		{
			// Only the current parent may hide it.
			if (m_Parent != parent)
				return;

			Hide(true);
		}
		#endregion

		public void Hide(bool hide)
		{
			if (m_Hidden == hide)
				return;

			m_Hidden = hide;
			gameObject.SetActive(!hide);
		}

		void OnDisable()
		{
			m_Visible = false;
		}
	}
}
