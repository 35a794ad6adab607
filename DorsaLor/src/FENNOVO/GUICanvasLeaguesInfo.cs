/*
 * Runs the pop-up that shows every league as a button and marks where the player stands. On
 * enable, the divisions group is moved under the button for the player's league, and the
 * current-division marker is placed in the slot for the player's division. Pressing a league
 * button opens that league's drop window.
 */
using DorsaLor;
using DorsaLor.League;
using UnityEngine.UI;
using UnityEngine;
using Info = DorsaLor.Info;

namespace FENNOVO
{
    public class GUICanvasLeaguesInfo : GUICanvasFloat
    {
        public LeagueButton[] m_BtnLeagues;
        public Text m_Header;
        public Text m_Hint;
        public CommonButton m_BtnEscape;
        public GameObject m_GrDivisions;
        public RectTransform m_RTrsGrDivisions;
        public RectTransform[] m_RTrsDivisions;
        public RectTransform m_RTrsCurrDivision;
        private Vector2 m_DivisionAnchorPos;


        protected override void Awake()
        {
            m_WType = WindowType.LeaguesInfo;
            base.Awake();

            for (int i = 0; i < m_BtnLeagues.Length; i++)
            {
                m_BtnLeagues[i].m_OnBtnClickClbck += LeagueClick;
            }
            m_BtnEscape.onClick.AddListener(OnBtnExit);
        }

        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetLocalization("win_li_h");
            m_Hint.text = LocalizationManager.GetLocalization("win_li_ms");
         
            for (int i = 0; i < m_BtnLeagues.Length; i++)
            {
                m_BtnLeagues[i].Localize();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Info.PlayerLeagueInfo plInfo = GUIManager.m_MyGameManager.m_LandLord.GetLeagueInfo();
            for(int i=0;i<m_BtnLeagues.Length;i++)
            {
                // Only the first matching button is used. If none matches, the groups stay where
                // they were.
                if(plInfo.GetLeague()==m_BtnLeagues[i].m_LType)
                {
                    // Champions has no divisions, so the group is hidden there.
                    if (plInfo.GetLeague() == League.Champions)
                        m_GrDivisions.SetActive(false);
                    else
                        m_GrDivisions.SetActive(true);
                    // Reparented keeping world position, then its anchored position is zeroed so
                    // it sits on the button's anchor.
                    m_RTrsGrDivisions.SetParent(m_BtnLeagues[i].m_RTransform, true);
                    m_RTrsGrDivisions.anchoredPosition = Vector2.zero;
                    // Divisions count down into slots. Division 1 maps to slot 2 and division 3 to
                    // slot 0. Values outside the range are clamped to the first or last slot.
                    int divInd =  Mathf.Clamp(3 - plInfo.GetDivision(), 0, m_RTrsDivisions.Length - 1);
                    m_RTrsCurrDivision.SetParent(m_RTrsDivisions[divInd], false);
                    m_RTrsCurrDivision.anchoredPosition = Vector2.zero;
                    break;
                }
            }
        }

        private void LeagueClick(ComplexButton cbtn)
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
            {
                if (allow)
                {
                    // Buttons here are LeagueButtons, so the cast yields the league whose drops
                    // get shown.
                    LeagueButton btn = cbtn as LeagueButton;
                    GUIManager.m_Instance.OpenLeaguesDrop(btn.m_LType);
                }
            }, true);
        }

        protected override void OnBtnExit()
        {
            CloseAndOpenPrev(true);
        }


    }
}
