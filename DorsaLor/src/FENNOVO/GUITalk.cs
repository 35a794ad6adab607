/*
 * Shows a dialogue bubble beside a 3D character. Init loads the button label, Show activates the
 * object and passes its arguments to Change, and Stop removes the character and hides the object.
 * Change formats the text, spawns the character only when the type changes, and then places the
 * bubble next to the character's hand.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUITalk : MonoBehaviour
    {
        /// <summary>
        /// {0} is the colour and {1} is the text it wraps.
        /// </summary>
        static string c_OrdinaryParam = "<color={0}>{1}</color>";

        public GUIMonologue m_Monologue;
        public RectTransform m_RTrsMonologue;

        /// <summary>
        /// Anchored y of the bubble for the lower and upper placements that the down flag selects.
        /// </summary>
        private const float m_MonoYMin = 45f;
        private const float m_MonoYMax = 98f;

        string m_CharName;
        GameObject m_TalkingCharacter;
        string m_Next;

        ICanParentScale m_Parent;

        public void Init()
        {
            m_Monologue.Init();
            m_Next = LocalizationManager.GetLocalization("win_next");
        }

        public void Show(PrefabPlanetCharacters type, string message, UnityEngine.Events.UnityAction callback, ICanParentScale parent, bool left = false, bool showBtn = true, bool down = true)
        {
            gameObject.SetActive(true);
            Change(type, message, callback, parent, left, showBtn, down);
        }

        /// <summary>
        /// The text becomes the blue name with a colon, a newline, then the message in double
        /// quotes. The tail points the opposite way to the alignment flag.
        /// </summary>
        public void Change(PrefabPlanetCharacters type, string message, UnityEngine.Events.UnityAction callback, ICanParentScale parent, bool bubbleAlighmentLeft, bool showBtn = true, bool down = true)
        {
            m_Parent = parent;

            string mes = StringBuffer.GetConcatString("\"", message, "\"");
            string charName = string.Format(c_OrdinaryParam, GUIColors.BLUE_HEX, StringBuffer.GetConcatString(LocalizationManager.GetPlanetCharLocalization(type), ":"));
            mes = StringBuffer.GetConcatString(charName, "\n", mes);

            GUIMonologue.TailType tailType = bubbleAlighmentLeft ? GUIMonologue.TailType.Right : GUIMonologue.TailType.Left;
            m_Monologue.SetInfo(mes, m_Next, callback, tailType);
            m_Monologue.m_Button.Hide(!showBtn);

            Vector3 pos = Vector3.zero;
            float charScale = 1f;
            if (type == PrefabPlanetCharacters.Fairy)
            {
                pos = bubbleAlighmentLeft ? TutorialConsts.m_FairyPosRight : TutorialConsts.m_FairyPosLeft;
                charScale = 2f;
            }
            else
            {
                pos = bubbleAlighmentLeft ? TutorialConsts.m_DefCharPosRight : TutorialConsts.m_DefCharPosLeft;
            }

            // Character and bubble placement change only when no character exists or the type
            // differs. Calling again for the same character with other alignment or down values
            // keeps the earlier placement.
            if (m_TalkingCharacter == null || !string.Equals(m_CharName, type.ToString()))
            {
                GUI3DWorld.RemoveObjectFromScreen(m_TalkingCharacter);
                m_CharName = type.ToString();
                m_TalkingCharacter = GUI3DWorld.CreateCharacter(type, pos, charScale);

                AttachUIToObjects aobj = m_TalkingCharacter.GetComponent<AttachUIToObjects>();
                Vector3 monoPos = m_RTrsMonologue.anchoredPosition;
                if (aobj != null)
                {
                    Vector3 attachPos = GetAttachPos(aobj, bubbleAlighmentLeft);

                    // Half the bubble width is added or subtracted so the bubble's edge, not its
                    // centre, meets the hand.
                    if (bubbleAlighmentLeft)
                        monoPos.x = attachPos.x - m_RTrsMonologue.sizeDelta.x / 2f;
                    else
                        monoPos.x = attachPos.x + m_RTrsMonologue.sizeDelta.x / 2f;
                }

                // Keeps the whole bubble within the parent width. A 300-wide bubble in an 800-wide
                // parent gets x between 150 and 650, so a zero attach point from a missing hand
                // ends at 150.
                monoPos.x = Mathf.Clamp(monoPos.x, (m_RTrsMonologue.sizeDelta.x / 2f), parent.GetWidth() - (m_RTrsMonologue.sizeDelta.x / 2f));

                monoPos.y = down ? m_MonoYMin : m_MonoYMax;

                m_RTrsMonologue.anchoredPosition = monoPos;

                // The captain is turned -140° about y for a left-aligned bubble and 140°
                // otherwise, each with a 5° tilt.
                if (type == PrefabPlanetCharacters.Captain)
                {
                    Vector3 rot = Vector3.zero;
                    if (bubbleAlighmentLeft)
                    {
                        rot = new Vector3(5, -140, 0);
                    }
                    else
                    {
                        rot = new Vector3(5, 140, 0);
                    }

                    m_TalkingCharacter.transform.localRotation = Quaternion.Euler(rot);
                }
            }
        }

        /// <summary>
        /// Projects the chosen hand (the right hand for a left-aligned bubble) to screen pixels and
        /// divides by the parent scale. Returns zero when the component or the hand is missing.
        /// </summary>
        Vector3 GetAttachPos(AttachUIToObjects aobj, bool left)
        {
            if (aobj == null)
                return Vector3.zero;

            Transform lightTRS = left ? aobj.GetRightHand() : aobj.GetLeftHand();

            if (lightTRS != null)
                return CameraTracker.m_Camera.WorldToScreenPoint(lightTRS.position) / m_Parent.GetScale();
            else
                return Vector3.zero;
        }

        /// <summary>
        /// Clearing the reference makes the next Change create the character again.
        /// </summary>
        public void Stop()
        {
            if (m_TalkingCharacter != null)
            {
                GUI3DWorld.RemoveObjectFromScreen(m_TalkingCharacter);
                m_TalkingCharacter = null;
            }

            gameObject.SetActive(false);
        }
    }
}
