/*
 * Shows one building level of a hero's talent tree as rows of pre-placed TalButtons, with
 * connecting arrows and running research timers. m_RowTalents is a flat array indexed by row times
 * the columns per building level plus the local column. AddTalent reveals and fills a button and
 * updates that row's first and last visible column in m_RowBorders. DrawArrow uses those borders,
 * so it must run after the row's AddTalent calls. Clear hides everything and resets borders,
 * arrows and width before the grid is refilled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DorsaLor.Info;

namespace FENNOVO
{
  public class VisualGrid : MonoBehaviour, IUpdateble
  {
    public List<RectTransform> m_Rows;
    public Image m_BldIcon;
    public Text m_BldName;
    public Text m_Level;
    public TalArrow m_LeftUpArrow;
    public TalArrow m_LeftDownArrow;
    public TalArrow m_RightUpArrow;
    public TalArrow m_RightDownArrow;
    public TalButton m_BtnUnlockHero;
    public TalArrow m_UnlockArrow;
    public TalButton[] m_RowTalents;
    public RectTransform m_RTrsGroup;
    /// <summary>
    /// For each row, x holds the local index of the first visible button and y that of the last; -1
    /// means none.
    /// </summary>
    Vector2Short[] m_RowBorders;
    const float C_MinWidth = 835f;
    const float C_MaxWidth = 1100f;

    public UnityAction<VisualGrid, TalButton> m_OnTalentClickClbck;

    GameObject m_PrfArrow;
    [System.NonSerializedAttribute]public RectTransform m_RTransform;
    List<List<TalButton>> m_TalentRows;
    List<TalArrow> m_Arrows;
    List<TalButton> m_TalentResearch;
    public int m_CurrLevel = 0;
    /// <summary>
    /// These are static, so the latest SetBuildingInfo or UpdateBuildingInfo call sets them for
    /// every VisualGrid at once, while m_CurrLevel stays per instance.
    /// </summary>
    public static int m_MaxLevel = 0;
    public static int m_WorkLevel = 0;
    public HeroType m_HeroType;
    public static BuildingType m_BType;
    
    bool m_Started;
    bool m_Visible;

    Vector2 m_VSize;
    public UnityAction<VisualGrid, TalButton, float> m_OnScrollToTalentClbck;


    void OnTalentClick(TalButton talBtn)
    {
      if (m_OnTalentClickClbck != null)
        m_OnTalentClickClbck(this, talBtn);
    }
    void Awake()
    {
      m_RTransform = transform as RectTransform;
      m_VSize = m_RTransform.sizeDelta;

      m_TalentRows = new List<List<TalButton>>();
      m_TalentResearch = new List<TalButton>();
      // One button list per talent row, sized from TalentsManager so it matches m_RowBorders.
      for (int i = 0; i < TalentsManager.GetTalentRowsCount(); i++)
        m_TalentRows.Add(new List<TalButton>());

      m_Arrows = new List<TalArrow>();
      m_PrfArrow = PrefabManager.LoadUnsortedPrefab(PrefabUnsorted.TalentArrowNew) as GameObject;

      m_BtnUnlockHero.m_OnBtnClickClbck += TalentClick;
      m_BtnUnlockHero.Hide(true);
      m_UnlockArrow.Switch(false);
      for (int i = 0; i < m_RowTalents.Length; i++)
        m_RowTalents[i].m_OnBtnClickClbck += TalentClick;

      m_RowBorders = new Vector2Short[TalentsManager.GetTalentRowsCount()];
      ResetBorders();
    }

    void Start()
    {
      m_Started = true;
    }

    void OnEnable()
    {
      m_Visible = true;
    }

    void ResetBorders()
    {
      for (int i = 0; i < m_RowBorders.Length; i++) {
        //ResetBorders - fill it with -1
        m_RowBorders[i].x = m_RowBorders[i].y = -1;
      }
    }

    /// <summary>
    /// Scans one row's slice of m_RowTalents from both ends at once. The left cursor moves right
    /// past hidden buttons and the right cursor moves left, until each finds a visible button. For
    /// example, with 3 columns and rowDisp 3, if slots 3 and 5 are hidden and 4 is visible, both
    /// borders become slot 4's local index. If all three are hidden, both stay -1.
    /// </summary>
    void RecalcBorders(int rowDisp)
    {
      // rowDisp is always the row's first slot, so the division gives the row index.
      int rInd = rowDisp / TalentsManager.GetTalentColumnsPerBldLvlCount();

      short brdIndexL = -1;
      short brdIndexR = -1;

      //got a suitable l-idx - use it, need R-idx
      int for_l_idx = rowDisp;
      //got a suitable r-idx - use it, need l-idx
      int for_r_idx = rowDisp + TalentsManager.GetTalentColumnsPerBldLvlCount() - 1;

      bool get_l_idx = true;
      bool get_r_idx = true;

      for (int i = rowDisp; i < rowDisp + TalentsManager.GetTalentColumnsPerBldLvlCount(); i++) {
        if (get_l_idx) {
          if (!m_RowTalents[for_l_idx].m_Hidden) {
            brdIndexL = (short)m_RowTalents[for_l_idx].m_LocalIndex;
            get_l_idx = false;
          }
          else
            for_l_idx++;
        }
        if (get_r_idx) {
          if (!m_RowTalents[for_r_idx].m_Hidden) {
            brdIndexR = (short)m_RowTalents[for_r_idx].m_LocalIndex;
            get_r_idx = false;
          }
          else
            for_r_idx--;
        }
      }

      m_RowBorders[rInd].x = brdIndexL;
      m_RowBorders[rInd].y = brdIndexR;
    }

    public void SetBuildingInfo(BuildingType btype, HeroType ht, int currLevel, int maxLevel, int workLvl)
    {
      m_BType = btype;
      m_HeroType = ht;
      m_CurrLevel = currLevel;
      m_MaxLevel = maxLevel;
      m_BldIcon.sprite = GUIPool.m_Instance.GetBuildingImg(btype, currLevel);
      m_BldName.text = LocalizationManager.GetBuildingLocalization(btype);
      m_Level.text = LocalizationManager.GetLocalization(SysMessage.WINDOW, "win_lvl", WindowsMessageId.LVL) + " " + currLevel;
      UpdateBuildingInfo(workLvl);
    }

    public void UpdateBuildingInfo(int workLvl)
    {
      m_WorkLevel = workLvl;
      // The building icon turns grayscale while its working level is below the level this grid
      // shows.
      m_BldIcon.material = (m_WorkLevel < m_CurrLevel) ? PrefabManager.GetGrayscaleMat() : null;
    }

    void GetStatus(TalentBase tal, out long researchDone, out bool learnt, out bool blocked)
    {
      GamePlayer myPlayer = GUIManager.m_MyGameManager.m_MyPlayer;
      PlayerInfo pInfo = GUIManager.m_MyGameManager.m_LandLord;
      LearningTalent learningTalent = pInfo.GetLearningTalent(tal.m_TalentIntId);

      learnt = myPlayer.isTalentAmongLearnt(tal.m_TalentIntId);
      //for active only ("passive" talents are special)
      blocked = false;
      // A finish time of 0 means the talent is not being studied; blocked is always reported as
      // false here.
      researchDone = learningTalent != null ? learningTalent.GetFinishTime() : 0;
    }

    public void AddTalent(TalentBase tal, int row, int globalIndex, int localIndex)
    {
      int buildRowStart = TalentsManager.GetTalentColumnsPerBldLvlCount() * row;
      int rowDisp = buildRowStart + localIndex;
      // Talents beyond the pre-placed buttons are silently dropped.
      if (rowDisp < m_RowTalents.Length) {
        TalButton tBtn = m_RowTalents[rowDisp];
        tBtn.Hide(false);
        bool learnt = false;
        bool scrollableBlocked = false;
        long researchDone = 0;
        GetStatus(tal, out researchDone, out learnt, out scrollableBlocked);
        tBtn.SetInfo(tal, researchDone, row, globalIndex, localIndex, learnt, scrollableBlocked);
        
        ResolveResearchUpd(tBtn, researchDone, learnt);
        // Borders are recomputed on every added talent, so they are correct once the row's last
        // talent is in.
        RecalcBorders(buildRowStart);
      }
    }

    public void UpdateTalent(TalentBase talent)
    {
      //do nothing, so far
    }
    
    void ResolveResearchUpd(TalButton tBtn, long researchTime, bool learnt)
    {
      // Only learnt talents whose finish time is still in the future keep a ticking timer; all
      // others are removed from m_TalentResearch.
      if (researchTime > ServerTime.GetServerTime() && learnt) {
        if (!m_TalentResearch.Contains(tBtn))
          m_TalentResearch.Add(tBtn);
      }
      else {
        if (m_TalentResearch.Contains(tBtn))
          m_TalentResearch.Remove(tBtn);
      }
    }

    public void ResearchStart(TalButton tBtn)
    {
      GamePlayer myPlayer = GUIManager.m_MyGameManager.m_MyPlayer;
      bool learnt = myPlayer.isTalentAmongLearnt(tBtn.m_Talent.m_TalentIntId);
      bool scrollableBlocked = false;

      PlayerInfo pInfo = GUIManager.m_MyGameManager.m_LandLord;

      LearningTalent learningTalent = pInfo.GetLearningTalent(tBtn.m_Talent.m_TalentIntId);

      long researchDone = learningTalent != null ? learningTalent.GetFinishTime() : 0;

      tBtn.UpdateInfo(researchDone, learnt, scrollableBlocked);
      // Unlike ResolveResearchUpd, this adds the button without checking the finish time.
      if (!m_TalentResearch.Contains(tBtn))
        m_TalentResearch.Add(tBtn);
    }

    void TalentClick(ComplexButton btn)
    {
      OnTalentClick(btn as TalButton);
    }

    public void DrawArrow(TalentBase talent, TalentBase parent, int rowIndex)
    {
      TalButton talBtn = null;
      int colIndex = -1;
      for (int i = 0; i < m_RowTalents.Length; i++) {
        if (m_RowTalents[i].m_Hidden || m_RowTalents[i].m_Talent == null)
          continue;
        if (string.Equals(m_RowTalents[i].m_Talent.m_TalentIntIdStr, talent.m_TalentIntIdStr)) {
          talBtn = m_RowTalents[i];
          // colIndex is the column within the row; it matches m_RowBorders as long as each
          // button's m_LocalIndex equals its column.
          colIndex = i % TalentsManager.GetTalentColumnsPerBldLvlCount();
          break;
        }
      }
      if (talBtn == null)
        return;

      PlayerInfo pInfo = GUIManager.m_MyGameManager.m_LandLord;
      bool learnt = pInfo.TalentLearnDone(talent.m_TalentIntId);
      bool parentBlocked = parent != null && !pInfo.TalentLearnDone(parent.m_TalentIntId);
      bool built = m_WorkLevel >= m_CurrLevel;

      if (parent != null) {
        TalButton parentBtn = null;
        for (int i = 0; i < m_RowTalents.Length; i++) {
          if (m_RowTalents[i].m_Hidden || m_RowTalents[i].m_Talent == null)
            continue;
          if (string.Equals(m_RowTalents[i].m_Talent.m_TalentIntIdStr, parent.m_TalentIntIdStr)) {
            parentBtn = m_RowTalents[i];
            break;
          }
        }
        // A parent arrow spans from the parent's x to this talent's x and is skipped for the first
        // local column.
        if (parentBtn != null && talBtn.m_LocalIndex > 0) {
          float parentX = parentBtn.m_RTransform.anchoredPosition.x;
          CreateArrow(talBtn, talBtn.m_RTransform.anchoredPosition.x - parentX, parentX, learnt, parentBlocked || !built);
        }
      }

      int lastRow = TalentsManager.GetTalentRowsCount() - 1;

      // A first visible talent gets an arrow from the row's left edge; the top and bottom rows
      // reuse fixed arrows, while middle rows get an instantiated one.
      if (colIndex == m_RowBorders[rowIndex].x) {
        float leftWidth = talBtn.m_RTransform.anchoredPosition.x;
        TalArrow borderArrow = null;
        if (rowIndex == 0)
          borderArrow = m_LeftUpArrow;
        else if (rowIndex == lastRow)
          borderArrow = m_LeftDownArrow;

        if (borderArrow != null) {
          borderArrow.Switch(true);
          borderArrow.m_RTransform.sizeDelta = new Vector2(leftWidth, borderArrow.m_RTransform.sizeDelta.y);
          borderArrow.SetLearnt(!parentBlocked && built);
        }
        else
          CreateArrow(talBtn, leftWidth, 0f, learnt, parentBlocked || !built);
      }

      // A last visible talent gets an arrow to the row's right edge unless this is the max level;
      // it is lit only when the talent is learnt and the next level is already built.
      if (colIndex == m_RowBorders[rowIndex].y && m_CurrLevel != m_MaxLevel) {
        bool nextBuilt = m_WorkLevel > m_CurrLevel;
        float rightWidth = m_Rows[rowIndex].sizeDelta.x - talBtn.m_RTransform.anchoredPosition.x;
        TalArrow borderArrow = null;
        if (rowIndex == 0)
          borderArrow = m_RightUpArrow;
        else if (rowIndex == lastRow)
          borderArrow = m_RightDownArrow;

        if (borderArrow != null) {
          borderArrow.Switch(true);
          borderArrow.m_RTransform.sizeDelta = new Vector2(rightWidth, borderArrow.m_RTransform.sizeDelta.y);
          borderArrow.SetLearnt(learnt && nextBuilt);
        }
        else
          CreateArrow(talBtn, rightWidth, talBtn.m_RTransform.anchoredPosition.x, learnt && nextBuilt, true);
      }
    }

    void CreateArrow(TalButton talBtn, float width, float center, bool learnt, bool blocked)
    {
      GameObject arrowObj = Instantiate<GameObject>(m_PrfArrow);
      TalArrow arrow = arrowObj.GetComponent<TalArrow>();
      arrow.m_RTransform.SetParent(m_Rows[talBtn.m_Row], false);
      // Being the first sibling makes the arrow render before the row's buttons, so it sits behind
      // them.
      arrow.m_RTransform.SetAsFirstSibling();
      arrow.m_RTransform.sizeDelta = new Vector2(width, arrow.m_RTransform.sizeDelta.y);
      arrow.m_RTransform.anchoredPosition = new Vector2(center, talBtn.m_RTransform.anchoredPosition.y);
      // The arrow shows as learnt unless it is both unlearnt and blocked; the right-edge caller
      // passes blocked true, so there only the learnt value counts.
      arrow.SetLearnt(learnt || !blocked);
      m_Arrows.Add(arrow);
    }

    public virtual bool isInitialized()
    {
      return m_Started;
    }

    public virtual bool isUpdateAllowed()
    {
      // Timers tick only after Start has run and while the object is enabled.
      return isInitialized() && m_Visible;
    }

    public virtual void UpdateObject(float time)
    {
      for (int i = 0; i < m_TalentResearch.Count; i++)
        m_TalentResearch[i].CalcTimer();
    }

    /// <summary>
    /// dosn't check the level!
    /// </summary>
    public bool isHeroHouseBuilt()
    {
      // True when the working level has reached the level this grid shows.
      return m_CurrLevel <= m_WorkLevel;
    }

    void OnScrollToTalent(TalButton sel, float btnDisp)
    {
      if (m_OnScrollToTalentClbck != null)
        m_OnScrollToTalentClbck(this, sel, btnDisp);
    }
    
    /// <summary>
    /// With blockAndCheckAll, adds every visible button except the looked-up talent's to the
    /// tutorial blocker and returns the match. Without it, returns the first match and blocks
    /// nothing. A null lookupTalent blocks all visible buttons and returns null.
    /// </summary>
    public TalButton BlockForTutorial(GUICanvasWindow owner, TalentBase lookupTalent, bool blockAndCheckAll)
    {
      TalButton retVal = null;

      for (int i = 0; i < m_RowTalents.Length; i++) {
        if (m_RowTalents[i].m_Hidden)
          continue;
        //to block only exact talent - set lookupTalent
        if (lookupTalent == null || m_RowTalents[i].m_Talent.m_TalentIntId != lookupTalent.m_TalentIntId) {
          if (blockAndCheckAll)
            GUIManager.m_Instance.m_Tut.m_TutUIBlocker.AddElement(owner, m_RowTalents[i]);
        }
        else {
          retVal = m_RowTalents[i];
          if (!blockAndCheckAll) {
            return retVal;
          }
        }
      }

      if (!m_BtnUnlockHero.m_Hidden) {
        if (lookupTalent != null && m_BtnUnlockHero.m_Talent.m_TalentIntId == lookupTalent.m_TalentIntId) {
          retVal = m_BtnUnlockHero;
          if (!blockAndCheckAll) {
            return retVal;
          }
        }
        else if (blockAndCheckAll) {
          GUIManager.m_Instance.m_Tut.m_TutUIBlocker.AddElement(owner, m_BtnUnlockHero);
        }
      }
      return retVal;
    }

    public void ScrollToTalent(TalentBase lookupTalent)
    {
      if (lookupTalent == null)
        return;
      for (int i = 0; i < m_RowTalents.Length; i++) {
        if (m_RowTalents[i].m_Hidden)
          continue;
        if (m_RowTalents[i].m_Talent.m_TalentIntId == lookupTalent.m_TalentIntId) {
          // The scroll offset adds the width by which this grid exceeds m_RTrsGroup to the
          // button's x, while the unlock button below passes only its own x.
          float hiddenRTWidth = m_RTransform.rect.width - m_RTrsGroup.rect.width;
          OnScrollToTalent(m_RowTalents[i], hiddenRTWidth + m_RowTalents[i].m_RTransform.anchoredPosition.x);
          return;
        }
      }

      if (m_BtnUnlockHero.m_Talent != null && m_BtnUnlockHero.m_Talent.m_TalentIntId == lookupTalent.m_TalentIntId) {
        OnScrollToTalent(m_BtnUnlockHero, m_BtnUnlockHero.m_RTransform.anchoredPosition.x);
      }
    }

    public void Clear()
    {
      for (int i = 0; i < m_RowTalents.Length; i++) {
        m_RowTalents[i].Hide(true);
      }

      ResetBorders();
      ClearArrows();

      m_TalentResearch.Clear();
      
      m_BtnUnlockHero.Hide(true);
      m_UnlockArrow.Switch(false);
      // The width resets to C_MinWidth and keeps the stored height from Awake.
      m_VSize.x = C_MinWidth;
      m_RTransform.sizeDelta = m_VSize;
    }

    public void ClearArrows()
    {
      // Only instantiated arrows are destroyed; the four fixed border arrows are just switched
      // off.
      for (int i = m_Arrows.Count - 1; i >= 0; i--)
        UnityEngine.Object.Destroy(m_Arrows[i].gameObject);

      m_Arrows.Clear();

      m_LeftUpArrow.Switch(false);
      m_LeftDownArrow.Switch(false);
      m_RightUpArrow.Switch(false);
      m_RightDownArrow.Switch(false);
    }

    void OnDisable()
    {
      m_Visible = false;
    }
  }
}
