/*
 * Builds the info panel of a pre-arena slot: hero name, player name, up to five spell icons
 * ordered by talent row, and a badge. The three SetInfo overloads differ only in how the spell ids
 * arrive. Each overload resolves those ids against the hero's talents, then fills the icons and
 * the badge. For positioning, SetInfoPosition and RemoveModel store or clear the hero's forehead
 * anchor and hand the panel to m_Coordinator. UpdateHeight projects the forehead into canvas
 * units, and SetNewHeightByHero lifts the spell group to a given height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSONExt;
using DorsaLor.Info;

namespace FENNOVO
{
    public class PreArenaPlInfo : MonoBehaviour
    {
                
        //
        // Members
        //

        public Text                     m_HeroType;
        /// <summary>
        /// Root of the name and spell widgets. HideNameAndSpellsGroup toggles it as a whole.
        /// </summary>
        public GameObject               m_GrNameAndSpells;
        public Text                     m_PlayerName;
        public List<IcoElem >           m_Spells;

        public RectTransform            m_RTrsSpellGroup;

        public RectTransform            m_RTransform;
        public RectTransform            m_BadgePlace;
        public RectTransform            m_Parent;

        /// <summary>
        /// Receives this panel whenever its hero anchor is set or removed.
        /// </summary>
        public PreArenaPlInfoHeightCoordinator m_Coordinator;

        /// <summary>
        /// Count means no hero has been set yet.
        /// </summary>
        [NonSerialized]
        public HeroType m_HType = HeroType.Count;

        [NonSerialized]
        public string m_ActiveSkin;

        PlayerBadgeInfo m_BadgeInfo;

        /// <summary>
        /// Spells of the current player, resolved and sorted by row. Each SetInfo call rebuilds the
        /// list.
        /// </summary>
        private List<TalentNewSpell> m_TalSpells = new List<TalentNewSpell>();

        //
        // Dynamic Positioning
        //

        private float m_HeightByHero;
        /// <summary>
        /// Set to float.MinValue when no model is attached, so the coordinator can tell an
        /// anchorless panel from a real height.
        /// </summary>
        public float HeightByHero
        {
            get { return m_HeightByHero; }
        }

        AttachUIToObjects m_AttachUiToObjects;

        GameObject m_HeroGO;
        Transform m_TrsHero;

        ICanParentScale m_iParent;



        private float m_PanelHeight;
     
        Vector2 m_ScreenPoint;
        Vector2 m_CanvasPoint;
        /// <summary>
        /// Only the y part is ever computed or read.
        /// </summary>
        Vector2 m_CenterInCanvas;
        Vector2 m_CoordsInParent;

        float m_CanvasYPoint;

        Vector2 m_TempPosition;

        //
        // LifecycleHandlers
        //

        private void Awake()
        {
            
        }
        
        public void SetInfo(string name, HeroType htype, List<ScrollTalent> talents, string activeSkin, int badge)
        {
            SetPlayerData(name, htype, activeSkin);

            AddSpellsToListAndSort(talents, htype);
            SetSpells();

            SetBadge(badge);
        }

        public void SetInfo(string name, HeroType htype, JSONArray spells, string activeSkin, int badge)
        {
            SetPlayerData(name, htype, activeSkin);

            AddSpellsToListAndSort(spells, htype);
            SetSpells();

            SetBadge(badge);
        }

        public void SetInfo(string name, HeroType htype, int[] spells, string activeSkin, int badge)
        {
            SetPlayerData(name, htype, activeSkin);

            AddSpellsToListAndSort(spells, htype);
            SetSpells();

            SetBadge(badge);
        }

        private void SetPlayerData( string name, HeroType htype, string activeSkin)
        {
            m_HeroType.text = LocalizationManager.GetHeroLocalization(htype);
            m_PlayerName.text = name;
            m_HType = htype;

            m_ActiveSkin = activeSkin;
        }

        /// <summary>
        /// Each scroll talent is matched to the hero's talent with the same int id. Ids that are
        /// not found, or whose talent is not a TalentNewSpell, are dropped. The result is ordered
        /// by m_Row, and List.Sort is unstable, so spells in the same row may swap.
        /// </summary>
        private void AddSpellsToListAndSort(List<ScrollTalent> scrollTalents, HeroType htype)
        {
            List<TalentBase> talents = TalentsManager.GetAllHeroTalents(htype);

            m_TalSpells.Clear();

            for (int i = 0; i < scrollTalents.Count; i++)
            {
                
                TalentNewSpell talent = talents.Find(x => x.m_TalentIntId.Equals(scrollTalents[i].GetBaseTalent().m_TalentIntId)) as TalentNewSpell;
                if (talent != null)
                {
                    m_TalSpells.Add(talent);
                }
            }
            m_TalSpells.Sort((TalentNewSpell x, TalentNewSpell y) => {return x.m_Row.CompareTo(y.m_Row);});
        }

        /// <summary>
        /// Same lookup as above, but each JSON element is read as an int talent id.
        /// </summary>
        private void AddSpellsToListAndSort(JSONArray spells, HeroType htype)
        {
            List<TalentBase> talents = TalentsManager.GetAllHeroTalents(htype);

            m_TalSpells.Clear();

            for (int i = 0; i < spells.Count; i++)
            {
                
                TalentNewSpell talent = talents.Find(x => x.m_TalentIntId.Equals(spells[i].AsInt)) as TalentNewSpell;
                if (talent != null)
                {
                    m_TalSpells.Add(talent);
                }
            }
            
            m_TalSpells.Sort((TalentNewSpell x, TalentNewSpell y) => {return x.m_Row.CompareTo(y.m_Row);});
        }

        /// <summary>
        /// Same lookup as above, for a plain array of talent ids.
        /// </summary>
        private void AddSpellsToListAndSort(int[] spells, HeroType htype)
        {
            List<TalentBase> talents = TalentsManager.GetAllHeroTalents(htype);

            m_TalSpells.Clear();

            for (int i = 0; i < spells.Length; i++)
            {
                
                TalentNewSpell talent = talents.Find(x => x.m_TalentIntId.Equals(spells[i])) as TalentNewSpell;
                if (talent != null)
                {
                    m_TalSpells.Add(talent);
                }
            }
            
            m_TalSpells.Sort((TalentNewSpell x, TalentNewSpell y) => {return x.m_Row.CompareTo(y.m_Row);});
        }

        /// <summary>
        /// Fills the icons in order and stops after five spells. For example, with seven resolved
        /// spells and six icons, the first five by row are shown and the sixth icon is turned off.
        /// With three spells, icons 3 to 5 are turned off.
        /// </summary>
        private void SetSpells()
        {
            int count = 0;
            for (int i = 0; i < m_TalSpells.Count; i++)
            {
                if (count > 4)
                {
                    continue;
                }
                // turn on
                m_Spells[count].Switch(false);
                m_Spells[count].SetTalent(m_TalSpells[i]);
                count++;
            }

            for (int i = count; i < m_Spells.Count; i++)
            {
                // turn off
                m_Spells[i].Switch(true);
            }
        }

        /// <summary>
        /// A new badge is built when none is held or when the badge place has no children left.
        /// HideBadge clears the reference, so the next call after it builds a new badge. An
        /// existing badge is only updated.
        /// </summary>
        public void SetBadge(int badge)
        {
            if (m_BadgeInfo == null || m_BadgePlace.childCount == 0)
            {
                m_BadgeInfo = PlayerBadgeInfo.GetAndSetupPlayerBadgeInfo(m_BadgePlace, badge);
            }
            
            if (m_BadgeInfo != null)
                m_BadgeInfo.SetBadgeFromInt(badge);
        }
     
        public void SetHeroType(HeroType ht)
        {
            m_HeroType.text = LocalizationManager.GetHeroLocalization(ht);
        }

        //
        // Dynamic Positioning
        //

        public void SetInfoPosition(ICanParentScale parent, GameObject go, AttachUIToObjects attachUiToObjects)
        {
            // Needed by UpdateHeight to convert screen pixels into canvas units.
            m_iParent = parent;

            CalcPanel();
      
            m_AttachUiToObjects = attachUiToObjects;

            m_HeroGO = go;
            m_TrsHero = m_HeroGO.transform;

            // The panel registers with the coordinator only after its anchor fields are filled.
            m_Coordinator.UpdateHeight(this);
            
        }

        public void RemoveModel(ICanParentScale parent)
        {
            m_iParent = parent;

            CalcPanel();

            m_HeroGO = null;
            m_TrsHero = null;
            m_AttachUiToObjects = null;

            m_HeightByHero = float.MinValue;

            m_Coordinator.UpdateHeight(this);
        }

        /// <summary>
        /// For example, a spell group 80 units tall gives a 120 unit offset, which
        /// SetNewHeightByHero adds to the hero height.
        /// </summary>
        private void CalcPanel()
        {
            m_PanelHeight = m_RTrsSpellGroup.sizeDelta.y * 1.5f;
        }

        /// <summary>
        /// Midpoint of the parent rect: its anchored y plus half its height.
        /// </summary>
        private void CalcCenter()
        {
            m_CenterInCanvas.y = m_Parent.anchoredPosition.y + m_Parent.sizeDelta.y / 2;
        }

        /// <summary>
        /// Without a hero anchor or a parent, the last value stays, which is float.MinValue after
        /// RemoveModel. Example: forehead at screen y 900 with parent scale 1.5 gives 600 canvas
        /// units. A parent at anchored y 100 and 200 tall has its center at 200, so the height is
        /// 400.
        /// </summary>
        public void UpdateHeight()
        {
            if (m_TrsHero == null || m_AttachUiToObjects == null || m_iParent == null)
            {
                return;
            }

           
            CalcCenter();

            m_ScreenPoint = CameraTracker.m_Camera.WorldToScreenPoint(m_AttachUiToObjects.m_Forehead.position);
            m_HeightByHero = m_ScreenPoint.y / m_iParent.GetScale() - m_CenterInCanvas.y;
        }

        /// <summary>
        /// Only y changes. The group's x position is kept.
        /// </summary>
        public void SetNewHeightByHero(float height)
        {
            m_TempPosition.x = m_RTrsSpellGroup.anchoredPosition.x;
            m_TempPosition.y = height + m_PanelHeight;
            m_RTrsSpellGroup.anchoredPosition = m_TempPosition;
        }

        public void HideNameAndSpellsGroup(bool hide)
        {
            if (m_GrNameAndSpells != null)
            {
                m_GrNameAndSpells.SetActive(!hide);
            }
        }

        /// <summary>
        /// The argument means "off", so Switch(true) hides the panel.
        /// </summary>
        public void Switch(bool off)
        {
            gameObject.SetActive(!off);
        }

        public void HideBadge()
        {
            if (m_BadgeInfo == null)
            {
                return;
            }
            // Returns the badge object to the prefab buffer. SetBadge then builds a new one.
            PrefabsBuffer.LetPrefabGo(m_BadgeInfo.gameObject, null, false);
            m_BadgeInfo = null;
        }
    }
}
