/*
 * Base minimap marker: SetTag stores a team and calls the overridable SetColorByTag, and Hide
 * toggles the GameObject while keeping Visible in step.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class ArenaMapObj : MonoBehaviour
	{
        public RectTransform m_RTransform;
        public Image m_Back;
		public Image m_Ico;

		[System.NonSerialized]
		public BaseObject.MobTag m_Tag;

		private bool m_Visible;
		public bool Visible
		{
			get
			{
				return m_Visible;
			}
			private set
			{
				m_Visible = value; 
			}
		}

		private void Awake()
		{ 
			// Seeds Visible from the object's active state; Hide is the only other place that
			// writes it.
			Visible = gameObject.activeSelf;
		} 

		public void Rotate(bool rotate)
		{
			if (!rotate) { return; }

			Vector3 angles = m_RTransform.localEulerAngles;
			angles.y = 0f;
			// The z angle is set to a fixed -33 degrees, y is zeroed and x is kept.
			angles.z = -33f;
			m_RTransform.localEulerAngles = angles; 
		}

		public virtual void SetTag(BaseObject.MobTag tg)
		{
			m_Tag = tg;
			SetColorByTag();

		}
		protected virtual void SetColorByTag()
		{ 

		}

		public virtual void PlayKillAnimation()
		{

		}
		public void Hide(bool hide)
		{
			gameObject.SetActive(!hide);
			this.Visible = !hide;
		} 
	}
}
