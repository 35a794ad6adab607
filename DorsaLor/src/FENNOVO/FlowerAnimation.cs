/*
 * Pulses an Image's scale and alpha on a sine wave and can also spin it about its own forward
 * axis. Unity's Update animates it every frame unless m_IgnoreOldLogic is set. UpdateObject also
 * animates it, once Start has run and while the object is enabled. ShowAnimation sets the base
 * color and activates the object through Hide.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class FlowerAnimation : MonoBehaviour, IUpdateble
	{
		public bool m_IgnoreOldLogic = false;
		public float m_ScaleAmplidute = 0.1f;
		public float m_AnimationSpeed = 3.0f;
		public float m_MinAlpha = 0.8f;
		public float m_RotSpeed = 5.0f;
		public bool m_Rotate = true;
		private bool m_Hidden = true;

		private Transform m_Transform;
		private Image m_Image;
		private Color m_Color;

		private bool m_Started = false;
		private bool m_Visible = false;

		void Awake()
		{
			m_Transform = transform;
			m_Image = GetComponent<Image>();

			// With this flag set, m_Color keeps its default until ShowAnimation supplies a color.
			if (m_IgnoreOldLogic)
				return;
			m_Color = m_Image.color;
		}

		void Update()
		{
			if (m_IgnoreOldLogic)
				return;
			Animate();
		}

		private void Animate()
		{
			float sin = Mathf.Sin(Time.realtimeSinceStartup * m_AnimationSpeed);
			m_Transform.localScale = Vector3.one * (1.0f + sin * m_ScaleAmplidute);
			// Alpha moves opposite to scale, between m_MinAlpha and 1. With m_MinAlpha 0.8, sin 1
			// gives 0.9 - 0.1 = 0.8 and sin -1 gives 1.0.
			m_Color.a = (1.0f + m_MinAlpha) / 2 - sin * (1.0f - m_MinAlpha) / 2;
			m_Image.color = m_Color;

			if (m_Rotate)
				m_Transform.RotateAround(m_Transform.position, m_Transform.forward, Time.deltaTime * -m_RotSpeed);
		}

		void Start()
		{
			m_Started = true;
		}

		void OnEnable()
		{
			m_Visible = true;
		}

		public void ShowAnimation( Color col )
		{
			m_Color = col;
			Hide( false );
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

		public virtual void UpdateObject( float time )
		{
			if(!isUpdateAllowed())
				return;

			Animate();
		}
		#endregion

		void OnDisable()
		{
			m_Visible = false;
		}

		#region IHideable implementation
		public void Hide(bool hide)
		{
			if(m_Hidden == hide)
				return;
			
			m_Hidden = hide;
			gameObject.SetActive (!m_Hidden);
		}
		#endregion
	}
}
