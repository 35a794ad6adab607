/*
 * Adds a row of effect status icons to the base life bar. Setup creates the icon list and
 * subscribes to the global effect event. SetEffect filters for this bar's own player and adds or
 * refreshes one icon per effect type. UpdateObject drops icons that were let go and updates the
 * rest, and ClearForBuffer releases all icons and unsubscribes. Hide passes both hiding and
 * showing on to every icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class StatusLifeBar : BaseLifeBar
    {
        [Header("Status")]
        public RectTransform m_RTrsEffectStatusContent;

        /// <summary>
        /// Created in Setup; UpdateObject and SetEffect need Setup to have run.
        /// </summary>
        private List<EffectStatusInfo> m_EffectStatusInfos;

        /// <summary>
        /// Loop counter for the in-place removal in UpdateObject.
        /// </summary>
        private int index;

        private void Awake()
        {
        }

        public override void Setup(BaseObject obj)
        {
            base.Setup(obj);

            m_EffectStatusInfos = new List<EffectStatusInfo>();

            GUIEventManager.m_OnObjEffectClbk += SetEffect;
        }

        public override void UpdateObject(float time)
        {
            base.UpdateObject(time);

            index = 0;
            // Entries already let go are removed in place. index stays put after a removal, so the
            // next entry is not skipped.
            while (index < m_EffectStatusInfos.Count)
            {
                if (m_EffectStatusInfos[index].IsLetsGo)
                {
                    m_EffectStatusInfos.RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }

            foreach (EffectStatusInfo eff in m_EffectStatusInfos)
            {
                if (eff != null && eff.isUpdateAllowed())
                {
                    eff.UpdateObject(time);
                }
            }
        }

        public void SetEffect(BaseObject baseObject, EffectStatusInfo.EffectType name, float time)
        {
            GamePlayer gPlayer = baseObject as GamePlayer;
            // Only a GamePlayer that is this bar's own object gets icons; the event is global.
            if (gPlayer == null || BaseObject != baseObject)
            {
                return;
            }

            bool isFriend = GUIManager.m_MyGameManager.IsMyFriend(baseObject);

            foreach (EffectStatusInfo eff in m_EffectStatusInfos)
            {
                // An active icon of the same type is refreshed only when the new time is longer.
                // With 2 s left, a 5 s effect resets it and a 1 s effect is ignored; either way no
                // second icon is added.
                if (eff.Status == name && !eff.IsLetsGo)
                {
                    if (eff.TimeLeft < time)
                    {
                        eff.GiveData(name, time, isFriend);
                    }

                    return;
                }
            }

            EffectStatusInfo effStatusInfo = EffectStatusInfo.GetEffectStatusInfo(name);
            RectTransform rtrsEffStatInfo = effStatusInfo.gameObject.GetComponent<RectTransform>();
            m_EffectStatusInfos.Add(effStatusInfo);
            rtrsEffStatInfo.SetParent(m_RTrsEffectStatusContent, false);
            rtrsEffStatInfo.localScale = Vector3.one;
            rtrsEffStatInfo.localRotation = Quaternion.identity;

            effStatusInfo.GiveData(name, time, isFriend);
        }

        public override void ClearForBuffer()
        {
            // Icons are released before the event is unsubscribed.
            ClearEfects();

            GUIEventManager.m_OnObjEffectClbk -= SetEffect;
        }

        private void ClearEfects()
        {
            if (m_EffectStatusInfos == null)
            {
                return;
            }

            foreach (EffectStatusInfo eff in m_EffectStatusInfos)
            {
                if (eff != null)
                {
                    eff.LetPrefabGo();
                }
            }
        }

        private void HideEfects(bool hide)
        {
            if (m_EffectStatusInfos == null)
            {
                return;
            }

            foreach (EffectStatusInfo eff in m_EffectStatusInfos)
            {
                if (eff != null)
                {
                    eff.Hide(hide);
                }
            }
        }

        public override void Hide(bool hide)
        {
            base.Hide(hide);
            HideEfects(hide);
        }
    }
}
