/*
 * Shows short animated text messages in a fixed pool of Text objects. ShowMessage writes into the
 * slot at m_iterator, colours it by Kind and moves the index downward, wrapping to the last slot,
 * so once every slot is used a new message overwrites an earlier one. Update moves each showing
 * slot through Appear, Wait and Disappear according to its age: first a sine-driven growth in
 * scale and alpha, then a hold, then a linear fade.
 */
namespace FENNOVO
{
    using UnityEngine;
    using UnityEngine.UI;

    public class GUICanvasMessage : MonoBehaviour
    {
        public enum State
        {
            Appear,
            Wait,
            Disappear,
        }
        public enum Kind
        {
            None,
            Error,
            Warning,
            Bonus,
            Normal,
            Count,
        }
        /// <summary>
        /// Mutable struct kept in an array. It is always changed through m_Messages[i], so edits
        /// land in the array element rather than in a copy.
        /// </summary>
        public struct Message
        {
            public Text m_Text;
            public float m_Age;
            public State m_State;
            public bool m_isShowing;
            
            /// <summary>
            /// Error, Warning and Bonus get their own colours; Normal, None and Count all fall back
            /// to DEFAULT.
            /// </summary>
            public void SetMessage(string text, Kind type)
            {
                m_Text.text = text;
                switch (type)
                {
                    case Kind.Error:
                        m_Text.color = GUIColors.RED_COLOR;
                        break;
                    case Kind.Warning:
                        m_Text.color = GUIColors.ORANGE_COLOR;
                        break;
                    case Kind.Normal:
                        m_Text.color = GUIColors.DEFAULT;
                        break;
                    case Kind.Bonus:
                        m_Text.color = GUIColors.GREEN_COLOR;
                        break;
                    default:
                        m_Text.color = GUIColors.DEFAULT;
                        break;
                }
            }
        }

        public GameObject[] m_Texts;

        private Message[] m_Messages;
        private int m_iterator;
        private const float m_Angle = 2.042035f;
        /// <summary>
        /// Static values derived in Awake from the constants and shared by every instance.
        /// </summary>
        private static float m_LifeTime;
        private static float m_TimeBeforeDisappear;
        private const float m_AppearTime = 0.4f;
        private const float m_WaitTime = 2f;
        private const float m_DisappearTime = 0.3f;
        private static float m_Delta;

        Vector3 m_Vector;
        Color m_Color;

        private void Awake()
        {
            if (m_Texts != null)
            {
                m_Messages = new Message[m_Texts.Length];

                for (int i = 0; i < m_Messages.Length; i++)
                {
                    m_Messages[i] = new Message();
                    m_Messages[i].m_Text = m_Texts[i].GetComponent<Text>();
                    m_Messages[i].m_isShowing = false;
                    m_Messages[i].m_Text.text = string.Empty;
                }
            }

            // Scales age so that the sine argument reaches m_Angle exactly when age equals
            // m_AppearTime.
            m_Delta = m_Angle / m_AppearTime;
            // Slots are filled from the last one downward.
            m_iterator = m_Messages.Length - 1;

            // 0.4 + 2 = 2.4 s before fading begins, and 2.4 + 0.3 = 2.7 s of total life.
            m_TimeBeforeDisappear = m_AppearTime + m_WaitTime;
            m_LifeTime = m_TimeBeforeDisappear + m_DisappearTime;
        }

        public void Update()
        {
            if (m_Messages == null || m_Messages.Length < 0)
                return;

            for (int i = 0; i < m_Messages.Length; i++)
            {
                if (!m_Messages[i].m_isShowing)
                    continue;

                if (m_Messages[i].m_State == State.Appear)
                {
                    float scale = m_Delta * m_Messages[i].m_Age;
                    // The same value sets both the x/y scale and the alpha, so size and opacity
                    // change together.
                    float alpha = Mathf.Sin(scale) * 1.4f;
                    m_Vector = m_Messages[i].m_Text.transform.localScale;
                    m_Vector.x = m_Vector.y = alpha;
                    m_Messages[i].m_Text.transform.localScale = m_Vector;

                    m_Color = m_Messages[i].m_Text.color;
                    m_Color.a = alpha;
                    m_Messages[i].m_Text.color = m_Color;

                    if (m_Messages[i].m_Age >= m_AppearTime)
                    {
                        m_Messages[i].m_State = State.Wait;
                    }
                }
                else if (m_Messages[i].m_State == State.Wait)
                {
                    // The Wait state only holds the text as it is and watches the age.
                    if (m_Messages[i].m_Age >= m_TimeBeforeDisappear)
                    {
                        m_Messages[i].m_State = State.Disappear;
                    }
                }
                else
                {
                    m_Color = m_Messages[i].m_Text.color;
                    // Example: at age 2.55 s, alpha is 1 - (2.55 - 2.4) / 0.3 = 0.5, and it
                    // reaches 0 at 2.7 s.
                    m_Color.a = 1f - (m_Messages[i].m_Age - m_TimeBeforeDisappear) / m_DisappearTime;
                    m_Messages[i].m_Text.color = m_Color;

                    if (m_Messages[i].m_Age >= m_LifeTime)
                    {
                        m_Messages[i].m_isShowing = false;

                        // When the last slot expires, the write index moves back to it.
                        if (i == m_Messages.Length - 1)
                        {
                            m_iterator = m_Messages.Length - 1;
                        }
                    }
                }

                // Age grows by frame time for every showing slot, after its state has been
                // handled.
                m_Messages[i].m_Age += Time.deltaTime;
            }
        }

        public void ShowMessage(string text, Kind type)
        {
            m_Messages[m_iterator].SetMessage(text, type);
            m_Messages[m_iterator].m_Age = 0;
            m_Messages[m_iterator].m_State = State.Appear;
            m_Messages[m_iterator].m_isShowing = true;
            // Starts at zero scale so the appear animation grows the text from nothing.
            m_Messages[m_iterator].m_Text.gameObject.transform.localScale = Vector3.zero;
            // With three slots, successive messages use slots 2, 1, 0 and then 2 again.
            m_iterator--;

            if (m_iterator < 0)
            {
                m_iterator = m_Messages.Length - 1;
            }
        }

        public void Switch(bool on)
        {
            gameObject.SetActive(on);
        }
    }
}
