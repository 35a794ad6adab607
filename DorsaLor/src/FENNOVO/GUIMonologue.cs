/*
 * A message panel with an optional resource icon, up to two buttons and a tail that points left or
 * right or is hidden. Init wires the buttons so that clicks forward to callbacks held in fields.
 * SetInfo fills the text and swaps in the first callback. Switch shows or hides the object. Start,
 * OnEnable and OnDisable set the flags that decide whether updates are allowed.
 */
using UnityEngine;

namespace FENNOVO
{
	public class GUIMonologue : MonoBehaviour, IUpdateble
	{
		public UnityEngine.UI.Image m_Icon;
		public UnityEngine.UI.Text m_Message;
		public UnityEngine.UI.TextButton m_Button;
		public UnityEngine.UI.TextButton m_Button2;
		public RectTransform m_RTransform;

		public RectTransform m_RTrsTail;

		public enum TailType
		{
			None,
			Left,
			Right
		}

		bool m_Started;
		bool m_Visible;
		public bool Visible
		{
			get { return m_Visible; }
			private set { m_Visible = value; }
		}

		protected UnityEngine.Events.UnityAction m_OnClickClbck;
		protected UnityEngine.Events.UnityAction m_OnClick2Clbck;


		protected virtual void Start()
		{
			m_Started = true;
		}

		protected virtual void OnEnable()
		{
			Visible = true;
		}

		public void Init()
		{
			if (m_Button != null)
			{
				// Listeners read the callback field at click time, so SetInfo can change the
				// callback later without adding listeners again. Each Init call adds one more
				// listener per button.
				m_Button.onClick.AddListener(delegate()
					{
						if (m_OnClickClbck != null)
							m_OnClickClbck();
					});
			}

			if (m_Button2 != null)
			{
				m_Button2.onClick.AddListener(delegate()
					{
						if (m_OnClick2Clbck != null)
							m_OnClick2Clbck();
					});
			}
		}

		public void Hide(bool hide)
		{
			Switch(hide);
		}

		/// <summary>
		/// The x component is the tail's anchored x position. The y component is the sign of its x
		/// scale, so the right-hand tail is mirrored.
		/// </summary>
		readonly Vector2 c_LeftALign = new Vector2(-182, 1);
		readonly Vector2 c_RightAlign = new Vector2(182, -1);

		Vector3 m_VTemp;

		void SetTail(TailType ttype)
		{
			if (m_RTrsTail != null)
			{
				switch (ttype)
				{
					case TailType.Left:
					{
						m_RTrsTail.gameObject.SetActive(true);

						m_VTemp = m_RTrsTail.anchoredPosition;
						m_VTemp.x = c_LeftALign.x;
						m_RTrsTail.anchoredPosition = m_VTemp;

						m_VTemp = m_RTrsTail.transform.localScale;
						m_VTemp.x = c_LeftALign.y;
						m_RTrsTail.transform.localScale = m_VTemp;
					}
						break;
					case TailType.Right:
					{
						m_RTrsTail.gameObject.SetActive(true);

						m_VTemp = m_RTrsTail.anchoredPosition;
						m_VTemp.x = c_RightAlign.x;
						m_RTrsTail.anchoredPosition = m_VTemp;

						m_VTemp = m_RTrsTail.transform.localScale;
						m_VTemp.x = c_RightAlign.y;
						m_RTrsTail.transform.localScale = m_VTemp;
					}
						break;
					case TailType.None:
					{
						m_RTrsTail.gameObject.SetActive(false);
					}
						break;
				}
			}
		}

		public virtual void SetInfo(string message, string btnText = null, UnityEngine.Events.UnityAction callback = null, TailType ttype = TailType.None)
		{
			m_Message.text = message;

			// The token is replaced with five spaces and the icon shows the Magic resource sprite.
			// When there is no icon object, the token stays in the text.
			if (message.Contains("[aq_ico]"))
			{
				if (m_Icon != null)
				{
					m_Icon.gameObject.SetActive(true);
					m_Icon.sprite = GUIPool.m_Instance.GetResourceImage(PriceType.Magic);
					m_Message.text = m_Message.text.Replace("[aq_ico]", "     ");
				}
			}
			else
				if (m_Icon != null)
					m_Icon.gameObject.SetActive(false);

			if (m_Button != null)
			{
				m_Button.SetText(btnText);
				m_OnClickClbck = callback;
			}

			SetTail(ttype);
		}

		public virtual void Switch(bool off)
		{
			gameObject.SetActive(!off);

			// Hiding drops both callbacks, so SetInfo must run again after the panel is shown
			// before its button does anything.
			if (off)
			{
				m_OnClickClbck = null;
				m_OnClick2Clbck = null;
			}
		}

		public virtual bool isInitialized()
		{
			return m_Started;
		}

		/// <summary>
		/// True only after Start has run and while the object is enabled.
		/// </summary>
		public virtual bool isUpdateAllowed()
		{
			return isInitialized() && Visible;
		}

		public virtual void UpdateObject(float time)
		{

		}

		protected virtual void OnDisable()
		{
			Visible = false;
		}
	}
}
