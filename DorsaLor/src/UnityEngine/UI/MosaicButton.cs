/*
 * Menu hex tile tagged with a MosaicAction. It localizes its header from that action and raises
 * m_OnBtnClickCbck with itself on every pointer click, whatever the button.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class MosaicButton : HexButton
    {
        public enum MosaicAction
        {
            Talents,
            Heroes,
            Research,
            Army,
            Items,
            Quests,
            Achievements,
            Leaderboards,
            Friends,
            Guild,
            BattleHistory,
            News,
            InAppShop,
            Settings,
            ChangeName,
            PlanetSkin,
            PromoCode,
            /// <summary>
            /// Count comes before HelpAndSupport, LanguageSelect and LinkDevice, so it is not the
            /// member count, and those three have values above it.
            /// </summary>
            Count,
            HelpAndSupport,
            LanguageSelect,
            LinkDevice
        }

        #region Vars

        public MosaicAction m_MAction;
        public event UnityAction<MosaicButton> m_OnBtnClickCbck;
        #endregion

        #region Overrides

        private void OnClick()
        {
            if (m_OnBtnClickCbck != null) { m_OnBtnClickCbck(this); }
        }

        protected override void Awake()
        {
            base.Awake();

            // Research, Army, Items, Quests, Friends and Settings start switched off, with force
            // set; every other action starts switched on.
            switch (m_MAction)
            {
                case MosaicAction.Research:
                case MosaicAction.Army:
                case MosaicAction.Items:
                case MosaicAction.Quests:
                case MosaicAction.Friends:
                case MosaicAction.Settings:
                    SwitchButton(true, true);
                    break;
                default:
                    SwitchButton(false, true);
                    break;
            }

			// Runs after SwitchButton, which can show the panel for switched-on tiles, so the
			// panel ends up hidden for every action.
			m_Panel.SetActive( false );
        }

        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetMosaicActionLocalization(m_MAction);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData); OnClick();
        }
        #endregion
    }
}
