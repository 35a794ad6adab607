/*
 * Shows a hero's active-spell talents in rows of TalentColumn, each marked learnt and active,
 * learnt, or not learnt, and lets the player activate a spell by clicking it. Pressing a slot
 * replaces the monologue with that slot's description until release. The hero type shown is
 * m_FakeHeroType, set by FakeTalentData or following the current character. Content is rebuilt on
 * show, and on character switch or talent activation while the object is active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using DorsaLor.Info;
using FENNOVO;

namespace FENNOVO
{
    public class PnlLearntSpells : MonoBehaviour, IUpdateble, IAttachable, ILocalizable, ITutorialBlocker
    {
        public GUIMonologue m_Monologue;
        public GameObject m_GrSpells;
        public RectTransform m_RTrsGrSpells;
        public List<TalentColumn> m_LearntTalents;

        private bool m_Started = false;
        private bool m_Visible = false;
        /// <summary>
        /// Reads the same flag that OnEnable/OnDisable set; outside code can only read it.
        /// </summary>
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
        
        /// <summary>
        /// HeroType.Count means no type has been chosen; UpdateContent replaces it with the current
        /// character's hero type.
        /// </summary>
        private HeroType m_FakeHeroType = HeroType.Count;
        
        private List<TalentBase> m_SpellTalents;
        private string m_LearnMessage;

        /// <summary>
        /// Character id from the last UpdateContent; SlotClick passes it to ActivateScroll.
        /// </summary>
        private string m_CharId;
        
        private bool m_Hidden = true;

        private void Awake()
        {
            GUIManager.m_Instance.SubscribeToLocalChange(this);

            GUIEventManager.m_OnSwitchCharacterClbck += CharSwitch;
            GUIEventManager.m_OnTalentActivateClbck += TalentActivate;

            // Each column is initialised and its slot events hooked before any content is built.
            for (int i = 0; i < m_LearntTalents.Count; i++)
            {
                m_LearntTalents[i].Init();
                m_LearntTalents[i].m_OnSlotClkClbck += SlotClick;
                m_LearntTalents[i].m_OnSlotDownClbck += SlotDown;
                m_LearntTalents[i].m_OnSlotUpClbck += SlotUp;
            }

            m_Monologue.Init();
            m_Monologue.Switch(true);

            m_SpellTalents = new List<TalentBase>();

            Localize();
        }

        private void OnEnable()
        {
            m_Visible = true;
        }

        private void Start()
        {
            m_Started = true;
        }

        public void Localize()
        {
            // Cached text for an empty slot's bubble; refreshed on locale changes through the
            // subscription made in Awake.
            m_LearnMessage = LocalizationManager.GetLocalization("win_hr_lm");
        }

        public void FakeTalentData(HeroType ht, bool ignoreUpdate = false)
        {
            m_FakeHeroType = ht;

            // ignoreUpdate lets a caller set the type without a rebuild; while the panel is not
            // visible the rebuild waits for the next SetParent.
            if (m_Visible == true && ignoreUpdate == false)
            {
                UpdateContent();
            }
        }

        public void SetParent(ICanParentScale parent)
        {
            Hide(false);

            UpdateContent();
        }

        public float GetSpellsArea()
        {
            // Absolute anchored x plus width: x −40 with width 300 gives 40 + 300 = 340.
            return Mathf.Abs(m_RTrsGrSpells.anchoredPosition.x) + m_RTrsGrSpells.sizeDelta.x;
        }

        public bool isInitialized()
        {
            return m_Started;
        }

        public bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible;
        }

        public void UpdateObject(float time)
        {
        }

        private void UpdateContent()
        {
            PlayerInfo lLord = GUIManager.m_MyGameManager.m_LandLord;
            PublicInfo charInf = lLord.GetCurrentCharacter().GetPublicInfo();
            string charId = lLord.GetCurrentCharacter().GetCharacterId();
            m_CharId = charId;

            // Every column is cleared first, so a rebuild never duplicates slots.
            for (int i = 0; i < m_LearntTalents.Count; i++)
            {
                m_LearntTalents[i].Clear();
            }

            if (m_FakeHeroType == HeroType.Count)
            {
                m_FakeHeroType = charInf.HeroType;
            }

            List<TalentBase> talents = TalentsManager.GetAllHeroTalents(m_FakeHeroType);
            m_SpellTalents.Clear();
            List<TalentBase> currentRowTalenst = null;
            // Gathers ActiveSpell talents row by row, so m_SpellTalents is sorted by row; talents
            // whose row has no column are never collected, which keeps m_LearntTalents[m_Row] in
            // range below.
            for (int i = 0; i < m_LearntTalents.Count; i++)
            {
                currentRowTalenst = talents.FindAll(x => x.m_TalentType == TalentType.ActiveSpell && x.m_Row == i);
                this.m_SpellTalents.InsertRange(this.m_SpellTalents.Count, currentRowTalenst);
            }

            for (int i = 0; i < this.m_SpellTalents.Count; i++)
            {
                if (GUIManager.m_MyGameManager.m_MyPlayer.m_LearntTalents.Contains(this.m_SpellTalents[i]) == true)
                {
                    // A learnt talent counts as active when one of the player's active talents has
                    // the same m_TalentIntIdStr.
                    bool currentTalentIsActivated = GUIManager.m_MyGameManager.m_MyPlayer.m_ActiveTalents.Any(tal => string.Equals(tal.GetBaseTalent().m_TalentIntIdStr, this.m_SpellTalents[i].m_TalentIntIdStr));
                    m_LearntTalents[this.m_SpellTalents[i].m_Row].AddTalent(this.m_SpellTalents[i], currentTalentIsActivated, false);
                }
                else
                {
                    // Unlearnt talents are added as not active, with true as the third argument
                    // where learnt ones pass false.
                    m_LearntTalents[this.m_SpellTalents[i].m_Row].AddTalent(this.m_SpellTalents[i], false, true);
                }
            }
        }

        private void CharSwitch(bool success, bool afterCreate)
        {
            if (success == true)
            {
                // The hero type follows the switched character even while the panel is inactive,
                // replacing any FakeTalentData choice, so the next show uses it.
                m_FakeHeroType = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().HeroType;
            }
            if (gameObject.activeSelf == false)
            {
                return;
            }

            if (success == true)
            {
                UpdateContent();
            }
        }

        private void TalentActivate(string charId, TalentBase talent)
        {
            if (gameObject.activeSelf == false)
            {
                return;
            }

            // Any talent activation rebuilds the whole panel while it is active; charId and talent
            // are not read.
            UpdateContent();
        }

        private void SlotDown(TalSlotButton tsBtn)
        {
            // While a slot is held, the monologue is switched off and the bubble shows that slot's
            // text; SlotUp switches the monologue back.
            m_Monologue.Switch(false);
            SetInfoForBubble(tsBtn);
        }

        private void SlotUp(TalSlotButton tsBtn)
        {
            m_Monologue.Switch(true);
        }

        private void SlotClick(TalSlotButton tsBtn)
        {
            // Activates only when the slot holds a talent, that talent is not already active by
            // id, and the panel shows the player's own hero type, so another hero's spells can be
            // viewed but not activated.
            if (tsBtn.m_Talent != null && GUIManager.m_MyGameManager.m_MyPlayer.m_ActiveTalents.Any(tal => string.Equals(tal.GetBaseTalent().m_TalentIntIdStr, tsBtn.m_Talent.m_TalentIntIdStr)) == false && m_FakeHeroType == GUIManager.m_MyGameManager.m_MyPlayer.m_HeroType)
            {
                int dstTerrId = 0;
                InstanceErrors err = GUIManager.m_MyGameManager.m_MyPlayer.ActivateScroll(m_CharId, tsBtn.m_Talent, ref dstTerrId, true);
                if (err != InstanceErrors.InstOperSuccess)
                {
                    // An ActivateScroll error becomes a localized on-screen message.
                    GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(err), GUICanvasMessage.Kind.Normal);
                }
            }
        }

        private void SetInfoForBubble(TalSlotButton tsBtn)
        {
            if (tsBtn == null)
            {
                return;
            }

            // A spell talent gets an orange title line with the spell's name above its text,
            // filled with the spell's parameters; other talents fill in their own parameters; an
            // empty slot shows m_LearnMessage.
            string text = string.Empty;
            if (tsBtn.m_Talent != null)
            {
                text = LocalizationManager.GetTalentLocalization(tsBtn.m_Talent);
                TalentNewSpell tns = tsBtn.m_Talent as TalentNewSpell;
                if (tns != null)
                {
                    ElementBase spell = SpellManager.GetSpell(tns.m_SpellType, 1);
                    string title = "<color=" + GUIColors.ORANGE_HEX + ">" + LocalizationManager.GetSpellLocalization(spell.m_SpellType) + "</color>\n";
                    text = spell.InsertParamsInLocalization(text, GUIManager.m_MyGameManager.m_MyPlayer);
                    text = title + text;
                }
                else
                {
                    text = tsBtn.m_Talent.InsertParamsInLocalization(text, GUIManager.m_MyGameManager.m_MyPlayer);
                }
            }
            else
            {
                text = m_LearnMessage;
            }
            m_Monologue.SetInfo(text);
        }

        public void Switch(bool off, bool force = false)
        {

            for (int i = 0; i < m_LearntTalents.Count; i++)
            {
                m_LearntTalents[i].SwitchButton(off, force);
            }
        }
        
        public void Hide(bool hide, bool animate = false)
        {
            if (m_Hidden == hide)
            {
                return;
            }
            m_Hidden = hide;
            
            if (m_Hidden == true)
            {
                // Hiding restores the monologue state that SlotUp sets, in case a slot was still
                // held.
                m_Monologue.Switch(true);
                m_GrSpells.SetActive(false);
            }
            else
            {
                m_GrSpells.SetActive(true);
            }

            gameObject.SetActive(!hide);
        }

        public virtual void ForceHide(ICanParentScale parent)
        {
        }

        public virtual void BlockForTutorial(bool off)
        {
            for (int i = 0; i < m_LearntTalents.Count; i++)
            {
                m_LearntTalents[i].BlockForTutorial(off);
            }
        }

        private void OnDisable()
        {
            m_Visible = false;
        }

        private void OnDestroy()
        {
            // Removes the two event handlers added in Awake.
            GUIEventManager.m_OnSwitchCharacterClbck -= CharSwitch;
            GUIEventManager.m_OnTalentActivateClbck -= TalentActivate;
        }
    }
}
