/*
 * Drives a floating bar over a game object: a name label, an HP fill with a team color, a timed
 * emoji, a row of effect status icons, an absorb-shield gauge and a player badge. Callers push
 * data through the Set and Show methods. The per-frame UpdateObject counts the emoji timer down,
 * drops deactivated status icons, updates the rest and tracks the shield until it runs out.
 * isUpdateAllowed stays false until Start has run and whenever the object is disabled. Hide clears
 * the emoji, effects and shield on every change of its state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    [System.Obsolete]
    public class ObjLifeBar : MonoBehaviour, IUpdateble
    {
        public Text m_Label;
        public RectTransform m_RTransform;

        [Header("HP")]
        public Image m_Fill;

        public RectTransform m_RTrsFill;
        public RectTransform m_RTrsBar;
        public HorizontalLayoutGroup m_BarLayout;

        [Header("Emojis")]
        public GameObject m_GrEmoji;

        public RectTransform m_RTrsEmojiContent;

        [Header("Status")]
        public RectTransform m_RTrsEffectStatusContent;

        [Header("Shield")]
        public Image m_Shield;

        public GameObject m_ShieldPanel;

        [Header("Badge")]
        public RectTransform m_BadgePlace;

        /// <summary>
        /// True while an emoji is on screen; m_TimeLeft counts down from c_ShowTime only while this
        /// is set.
        /// </summary>
        private bool m_ShowEmoji;
        private const float c_ShowTime = 3f;
        private float m_TimeLeft;
        /// <summary>
        /// Id of the emoji now shown; HideEmoji resets it to 0.
        /// </summary>
        private byte m_CurrEmoji;
        private GameObject m_Emoji;
        private bool m_Visible;

        private bool m_Started;

        /// <summary>
        /// Current shield buff; null means the shield panel is off.
        /// </summary>
        private BuffAbsorbDamage m_BuffAbsorbDamage;

        /// <summary>
        /// Created in Start, so SetEffect and UpdateObject depend on Start having run first.
        /// </summary>
        List<EffectStatusInfo> m_EffectStatusInfos;

        PlayerBadgeInfo m_BadgeInfo;

        private void Start()
        {
            m_EffectStatusInfos = new List<EffectStatusInfo>();

            m_Started = true;
        }

        private void OnEnable()
        {
            // m_Visible follows the enabled state; it is set here and cleared in OnDisable.
            m_Visible = true;
        }

        public bool isInitialized()
        {
            return m_Started;
        }

        public bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible;
        }

        public void UpdateObject(float delta)
        {
            // Countdown example: starting at 3 with a delta of 1, the values go 2, 1, 0. Because 0
            // is not below zero, the emoji hides on the fourth update, when the value reaches -1.
            if (m_ShowEmoji)
            {
                if (m_TimeLeft >= 0f)
                {
                    m_TimeLeft -= delta;
                }

                if (m_TimeLeft < 0f)
                {
                    HideEmoji();
                }
            }

            // Removes inactive entries in place, using the shared field index as the counter.
            // index only advances when nothing is removed, so no entry is skipped.
            index = 0;
            while (index < m_EffectStatusInfos.Count)
            {
                if (!m_EffectStatusInfos[index].gameObject.activeSelf)
                {
                    m_EffectStatusInfos.RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }

            for (int i = 0; i < m_EffectStatusInfos.Count; i++)
            {
                if (m_EffectStatusInfos[i] != null && m_EffectStatusInfos[i].isUpdateAllowed())
                {
                    m_EffectStatusInfos[i].UpdateObject(delta);
                }
            }

            if (m_BuffAbsorbDamage != null)
            {
                m_Shield.fillAmount = m_BuffAbsorbDamage.GetAbsorbDamageProgress();

                // The shield ends when its absorb progress is used up or its duration has run out,
                // whichever comes first.
                if (m_Shield.fillAmount <= 0f || m_BuffAbsorbDamage.GetDuration() <= 0f)
                {
                    m_BuffAbsorbDamage = null;

                    m_ShieldPanel.SetActive(false);
                }
            }
        }

        public void ShowEmoji(byte emoji)
        {
            // Asking for the emoji already shown keeps the existing instance and only restarts the
            // timer.
            if (m_CurrEmoji != emoji)
            {
                m_CurrEmoji = emoji;

                if (m_Emoji != null)
                {
                    Destroy(m_Emoji);
                    m_Emoji = null;
                }

                // If the prefab does not load, the emoji group is still activated and the timer
                // still runs, just with no icon.
                GameObject emojiPref = PrefabManager.LoadEmojiIconPrefab(emoji) as GameObject;
                if (emojiPref != null)
                {
                    GameObject emojiObj = Instantiate(emojiPref);
                    m_Emoji = emojiObj;
                    emojiObj.transform.SetParent(m_RTrsEmojiContent, false);
                }
            }

            if (m_GrEmoji != null)
            {
                m_GrEmoji.SetActive(true);
            }
            m_ShowEmoji = true;
            m_TimeLeft = c_ShowTime;
        }

        private void HideEmoji()
        {
            if (m_Emoji != null)
            {
                Destroy(m_Emoji);
                m_Emoji = null;
            }

            if (m_GrEmoji != null)
            {
                m_GrEmoji.SetActive(false);
            }
            m_CurrEmoji = 0;
            m_ShowEmoji = false;
            m_TimeLeft = 0f;
        }

        public void SwitchNameNLevel(bool on)
        {
            m_Label.gameObject.SetActive(on);
        }

        public void SwitchBar(bool on)
        {
            gameObject.SetActive(on);
        }

        public void SetNameAndLevel(BaseObject bobj)
        {
            if (bobj == null)
            {
                return;
            }

            // An object named exactly "NoName" gets no label and no badge, and the label text is
            // left unchanged.
            if (string.Equals("NoName", bobj.GetName()))
            {
                m_Label.gameObject.SetActive(false);
                return;
            }

            // Players always show the label and badge, GameMobBase objects hide the label, and any
            // other object shows it.
            GamePlayer gPlayer = bobj as GamePlayer;
            GameMobBase gMob = bobj as GameMobBase;

            if (gPlayer != null)
            {
                m_Label.gameObject.SetActive(true);
                SetBadge(gPlayer);
            }
            else
            {
                m_Label.gameObject.SetActive(gMob == null);
            }

            m_Label.text = bobj.GetName();
        }

        public void SetFill(BaseObject obj)
        {
            if (obj == null)
            {
                return;
            }
            m_Fill.fillAmount = obj.GetHPProgress();
        }

        public void SetEffect(BaseObject baseObject, EffectStatusInfo.EffectType name, float time)
        {
            GamePlayer gPlayer = baseObject as GamePlayer;
            // Status icons are shown only for GamePlayer objects.
            if (gPlayer == null)
            {
                return;
            }

            bool isFriend = GUIManager.m_MyGameManager.IsMyFriend(baseObject);

            // An effect type already in the list is refreshed in place with the new time, so each
            // type appears at most once.
            for (int i = 0; i < m_EffectStatusInfos.Count; i++)
            {
                if (m_EffectStatusInfos[i].Status == name)
                {
                    m_EffectStatusInfos[i].GiveData(name, time, isFriend);
                    return;
                }
            }

            EffectStatusInfo effStatusInfo = EffectStatusInfo.GetEffectStatusInfo(name);
            RectTransform rtrsEffStatInfo = effStatusInfo.gameObject.GetComponent<RectTransform>();
            m_EffectStatusInfos.Add(effStatusInfo);
            // Parenting with worldPositionStays false and then resetting scale and rotation keeps
            // the icon's size and angle independent of where it came from.
            rtrsEffStatInfo.SetParent(m_RTrsEffectStatusContent, false);
            rtrsEffStatInfo.localScale = Vector3.one;
            rtrsEffStatInfo.localRotation = Quaternion.identity;

            effStatusInfo.GiveData(name, time, isFriend);
        }

        int index;
        private void HideEfects()
        {
            if (m_EffectStatusInfos == null)
            {
                return;
            }

            // Releases each icon. The list itself is pruned in UpdateObject once an icon's object
            // is inactive.
            for (int i = 0; i < m_EffectStatusInfos.Count; i++)
            {
                if (m_EffectStatusInfos[i] != null)
                {
                    m_EffectStatusInfos[i].LetPrefabGo();
                }
            }
        }

        public void SetShield(BaseObject baseObject, BuffAbsorbDamage buff)
        {
            if (baseObject == null || buff == null)
            {
                return;
            }

            m_BuffAbsorbDamage = buff;
            m_Shield.fillAmount = buff.GetAbsorbDamageProgress();
            m_ShieldPanel.SetActive(true);
        }

        public void HideShield()
        {
            m_BuffAbsorbDamage = null;
            if (m_ShieldPanel != null)
            {
                m_ShieldPanel.SetActive(false);
            }
        }

        public void SetBadge(GamePlayer gamePlayer)
        {
            int badges = gamePlayer.GetPlayerInfo().GetBadgesInfo().GetActive();
            // A new badge info is set up when there is none or the badge place has no children;
            // otherwise the existing one is reused.
            if (m_BadgeInfo == null || m_BadgePlace.childCount == 0)
            {
                m_BadgeInfo = PlayerBadgeInfo.GetAndSetupPlayerBadgeInfo(m_BadgePlace, badges);
            }
            if (m_BadgeInfo != null)
                m_BadgeInfo.SetBadgeFromInt(badges);
        }

        public void HideBadge()
        {
            if (m_BadgeInfo == null)
            {
                return;
            }
            PrefabsBuffer.LetPrefabGo(m_BadgeInfo.gameObject);
            m_BadgeInfo = null;
        }

        public void SetFillColor(BaseObject obj)
        {
            // With a local player, the color is relative to them: the player themselves gets
            // MYCOLOR, friends get FRIEND and everyone else gets ENEMY. Without a local player,
            // the object's own mobTag decides.
            if (GUIManager.m_MyGameManager.m_MyPlayer != null)
            {
                if (ReferenceEquals(GUIManager.m_MyGameManager.m_MyPlayer, obj))
                {
                    SetFillColor(BaseObject.MobTag.None);
                }
                else
                {
                    if (GUIManager.m_MyGameManager.IsMyFriend(GUIManager.m_MyGameManager.m_MyPlayer, obj))
                    {
                        SetFillColor(BaseObject.MobTag.Team1);
                    }
                    else
                    {
                        SetFillColor(BaseObject.MobTag.Team2);
                    }
                }
            }
            else
            {
                SetFillColor(obj.mobTag);
            }
        }

        private void SetFillColor(BaseObject.MobTag tag)
        {
            switch (tag)
            {
                case BaseObject.MobTag.None:
                    m_Fill.color = GUIColors.MYCOLOR;
                    break;
                case BaseObject.MobTag.Team1:
                    m_Fill.color = GUIColors.FRIEND;
                    break;
                case BaseObject.MobTag.Team2:
                    m_Fill.color = GUIColors.ENEMY;
                    break;
                // Tags other than these three leave the color as it was.
                default:
                    break;
            }
        }

        private bool m_Hidden = false;
        public void Hide(bool hide)
        {
            // Repeating the current state does nothing. The emoji, effects and shield are cleared
            // only on an actual change, whether to hidden or to shown.
            if (m_Hidden == hide)
            {
                return;
            }

            m_Hidden = hide;
            gameObject.SetActive(!hide);

            HideEmoji();

            HideEfects();

            HideShield();
        }

        private void OnDisable()
        {
            m_Visible = false;
        }
    }
}
