/*
 * CommonButton whose header shows a league name from LocalizationManager. Unless m_Ignore is set,
 * Awake colors the header with a fixed league-to-color mapping. SetInfo has an empty body, so the
 * league comes only from m_LType.
 */
using DorsaLor.League;

namespace UnityEngine.UI
{
    public class LeagueButton : CommonButton
    {
        #region Vars
        public Text m_Header;
        public League m_LType;
        public bool m_Ignore;

        #endregion

        #region Overrides

        protected override void Awake()
        {
            base.Awake();
            if (m_Ignore) { return; }

            // Any league outside the five listed cases keeps DEFAULT; with m_Ignore set, the
            // header color is not touched at all.
            Color lgCol = FENNOVO.GUIColors.DEFAULT;
            switch (m_LType)
            {
                case League.Bronze: lgCol = FENNOVO.GUIColors.LG_BRZ; break;
                case League.Silver: lgCol = FENNOVO.GUIColors.LG_SLV; break;
                case League.Gold: lgCol = FENNOVO.GUIColors.LG_GLD; break;
                case League.Platinum: lgCol = FENNOVO.GUIColors.LG_PL; break;
                case League.Champions: lgCol = FENNOVO.GUIColors.LG_CHM; break;
            }

            m_Header.color = lgCol;
        }

        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetLeagueNameLocalization(m_LType);
        }

        public void SetInfo(League ltype)
        {

        }

        #endregion
    }
}
