/*
 * Pooled floating number. Heals and plain text are placed at the given position. Damage is
 * jittered at random, pulled back inside the camera view, and given one of four fly-out animations
 * depending on which edge or corner of the view it sits near. The static factories fetch an
 * instance from the prefab buffer, reparent it under a UI RectTransform and configure it. OnEnable
 * reads m_IsHeal and m_FlyOutDir, so the trigger it fires reflects whichever setup ran before the
 * object was enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class DamageFlyOutNumbersInfo : FlyOutNumbersInfo
    {
        public Animator m_Animator;
        private bool m_IsHeal = false;
        
        /// <summary>
        /// Animation variant 0 to 3, appended to the damage trigger name; 2 is the default and is
        /// used for points well inside the view.
        /// </summary>
        private int m_FlyOutDir = 2;
        private Vector3 m_Position;
        private float m_ViewPointDelta = 0.1f;
        private Vector3 m_LocalPos;

        public void SetParent(RectTransform parent)
        {
            // worldPositionStays false keeps local values relative to the new parent; rotation and
            // scale are then reset, so a pooled instance does not carry these over from its
            // previous parent.
            m_RectTransform.SetParent(parent, false);
            m_RectTransform.localRotation = Quaternion.identity;
            m_RectTransform.localScale = Vector3.one;
        }

        public void SetupDamageFlyOutNumbersInfo(float value, Vector3 pos, bool isHeal = true)
        {
            m_IsHeal = isHeal;
            var val = value.ToString();
            if (isHeal)
            {

                m_RectTransform.position = pos;
                SetupFlyOutNumbersInfo(GUIColors.HEAL_COLOR,
                                       GUIColors.HEAL_COLOR_SECOND,
                                       "+" + val);

            } else
            {
                Vector3 port;
                m_RectTransform.position = CalculateScreenPosition(pos, out port);
                m_FlyOutDir = CalculateAnimationType(port);
                SetupFlyOutNumbersInfo(GUIColors.DAMAGE_COLOR,
                                       GUIColors.DAMAGE_COLOR_SECOND,
                                       val);
            }
        }

        public void SetupTextFlyOutInfo(string text, Vector3 pos)
        {
            m_IsHeal = true;

            m_RectTransform.position = pos;
            SetupFlyOutNumbersInfo(GUIColors.DEFAULT,
                                   GUIColors.BLOCK_COLOR_SECOND,
                                   text);
        }

        private Vector3 CalculateScreenPosition(Vector3 pos, out Vector3 port)
        {
            // Jitter of up to ±0.5 horizontally and ±1.5 vertically in world units spreads
            // repeated hits apart.
            pos = new Vector3(pos.x + UnityEngine.Random.Range(-0.5f, 0.5f), pos.y + UnityEngine.Random.Range(-1.5f, 1.5f), pos.z);
            port = CameraTracker.m_Camera.WorldToViewportPoint(pos);
            // Inside the view, the jittered world point is used as is. Otherwise the viewport
            // point is clamped to the nearest edge and converted back, e.g. x 1.2, y 0.4 becomes
            // 1, 0.4; the clamped point is what the out parameter returns.
            if (port.x >= 0 && port.x <= 1 && port.y >= 0 && port.y <= 1)
                return pos;
            port.x = Mathf.Clamp01(port.x);
            port.y = Mathf.Clamp01(port.y);
            return CameraTracker.m_Camera.ViewportToWorldPoint(port);
        }

        private int CalculateAnimationType(Vector3 port)
        {
            // With the 0.1 margin, a point at x 0.5, y 0.5 gets 2; x 0.95, y 0.8 lies in the right
            // margin and upper half, giving 1; x 0.95, y 0.2 gives 3; x 0.05, y 0.8 gives 0; and
            // the lower-left corner shares 2 with the centre.
            if (port.x >= m_ViewPointDelta && port.x <= 1 - m_ViewPointDelta &&
                port.y >= m_ViewPointDelta && port.y <= 1 - m_ViewPointDelta)
            {
                return 2;
            } else
            {
                if (port.x >= 0.5f)
                {
                    if (port.y >= 0.5)
                    {
                        return 1;
                    } else
                    {
                        return 3;
                    }
                } else
                {
                    if (port.y >= 0.5)
                    {
                        return 0;
                    } else
                    {
                        return 2;
                    }
                }
            }
        }

        protected void OnEnable()
        {
            if (m_Animator != null)
            {
                if (m_IsHeal)
                {
                    m_Animator.SetTrigger(GUIAnimation.c_Heal);
                } else
                {
                    // Trigger names therefore run from "Damage0" to "Damage3".
                    m_Animator.SetTrigger("Damage" + m_FlyOutDir.ToString());
                }
            } else
            {
                Debug.LogError("There is no Animator " + gameObject);
            }
        }

        public static DamageFlyOutNumbersInfo GetDamageFlyOutNumbersInfo(RectTransform parent, float value, Vector3 pos, bool heal)
        {
            var info = PrefabBufferAdvanced.GetInstantiatedPrefabInfo<DamageFlyOutNumbersInfo>(PrfUIUnsortBuffered.DamageFlyOutNumbers);
            var comp = info.m_Component;
            comp.SetParent(parent);
            comp.SetupDamageFlyOutNumbersInfo(value, pos, heal);

            return comp;
        }

        public static DamageFlyOutNumbersInfo GetTextFlyOutInfo(RectTransform parent, string text, Vector3 pos)
        {
            var info = PrefabBufferAdvanced.GetInstantiatedPrefabInfo<DamageFlyOutNumbersInfo>(PrfUIUnsortBuffered.DamageFlyOutNumbers);
            var comp = info.m_Component;
            comp.SetParent(parent);
            comp.SetupTextFlyOutInfo(text, pos);

            return comp;
        }
    }
}
