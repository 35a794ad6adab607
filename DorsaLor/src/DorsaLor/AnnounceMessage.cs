using UnityEngine;
using UnityEngine.UI;

namespace DorsaLor
{
	/// <summary>
	/// The battle announce banner: the faces of the hero who did it and of the victim, tinted by
	/// side (ally or enemy). It hides itself after m_ShowTime seconds.
	/// </summary>
	public class AnnounceMessage : MonoBehaviour
	{
		public Image m_ParentIcon;
		public Image m_VictimIcon;
		public GameObject m_GrVictim;
		public Graphic m_Back;
		public float m_ShowTime = 3f;

		private float m_HideTime;
		private bool m_Hidden = true;

		public bool IsHidden
		{
			get { return m_Hidden; }
		}

		/// <summary>
		/// Messages without a victim (a flag, a score) show only the first face.
		/// </summary>
		public bool Show(Announcer.Announce announce)
		{
			bool withVictim = announce.m_Victim != null;
			if (m_ParentIcon != null) m_ParentIcon.sprite = FENNOVO.GUIPool.m_Instance.GetHeroFaceIcon(announce.m_ParentHero);
			if (m_GrVictim != null) m_GrVictim.SetActive(withVictim);
			if (withVictim && m_VictimIcon != null) m_VictimIcon.sprite = FENNOVO.GUIPool.m_Instance.GetHeroFaceIcon(announce.m_VictimHero);
			if (m_Back != null) m_Back.color = announce.m_Friend ? FENNOVO.GUIColors.MYCOLOR : FENNOVO.GUIColors.ENEMY;

			m_HideTime = Time.realtimeSinceStartup + m_ShowTime;
			m_Hidden = false;
			gameObject.SetActive(true);
			return true;
		}

		private void Update()
		{
			if (!m_Hidden && Time.realtimeSinceStartup >= m_HideTime)
			{
				m_Hidden = true;
				gameObject.SetActive(false);
			}
		}
	}
}
