/*
 * A page of mosaic buttons inside a scrolling menu. On Awake it hooks every button's click
 * callback to Click, and Localize fills the header from the page type and relocalizes each button.
 * Click hands its work to GUIManager.ButtonClick and acts only when that callback reports the
 * click as allowed. It then maps the button's action to a window: some windows open through a blur
 * transition, some need the player to be on their own planet, and a few actions do nothing.
 * SwitchButtons switches all the buttons together.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FENNOVO
{
    public class MosaicPage : ScrollPage
    {
        /// <summary>
        /// Passed to LocalizationManager in Localize to pick the header text for this page.
        /// </summary>
        public PageType m_PType;
        public Text m_Header;
        /// <summary>
        /// Buttons wired to Click in Awake; every entry must be assigned, because Awake, Localize
        /// and SwitchButtons index them without null checks.
        /// </summary>
        public MosaicButton[] m_Buttons;
        public enum PageType
        {
            HeroPath,
            Activities,
            Compilation,
            Count
        }
        protected override void Awake()
        {
            // The base Awake subscribes to language changes and calls the virtual Localize, so
            // this class's Localize runs here, before the button callbacks are attached below;
            // m_Header and m_Buttons must already be set by then.
            base.Awake();
            for (int i = 0; i < m_Buttons.Length; i++)
            {
                // Each button passes itself back on click, which lets one handler serve every
                // button on the page.
                m_Buttons[i].m_OnBtnClickCbck += Click;
            }
        }
        public override void Localize()
        {
            // Header text comes from LocalizationManager by m_PType, then each button localizes
            // itself, so a language change refreshes the whole page.
            m_Header.text = LocalizationManager.GetMosaicPageTypeLocalization(m_PType);
            for (int i = 0; i < m_Buttons.Length; i++)
            {
                m_Buttons[i].Localize();
            }
        }
        private void Click(MosaicButton mbtn)
        {
            // The switch runs inside the callback and only when GUIManager passes allow as true; a
            // refused click does nothing here.
            GUIManager.m_Instance.ButtonClick(allow =>
            {
                if (allow)
                {
                    switch (mbtn.m_MAction)
                    {
                        case MosaicButton.MosaicAction.Talents:
                            // Talents, Heroes and Army share one pattern: the window switch is
                            // wrapped in an action handed to the wait window's SwitchBlur, so the
                            // window opens through that call rather than immediately here.
                            UnityEngine.Events.UnityAction actionTalents = () =>
                            {
                                GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene( false, GUICanvasWindow.WindowType.Talents, false, false, true, true );
                            };
                            GUIManager.m_Instance.m_WinWait.SwitchBlur( true, actionTalents );
                            break;
                        case MosaicButton.MosaicAction.Heroes:
                            UnityEngine.Events.UnityAction actionHero = () =>
                            {
                                GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene( false, GUICanvasWindow.WindowType.Hero, false, false, true, true );
                            };
                            GUIManager.m_Instance.m_WinWait.SwitchBlur( true, actionHero );
                            break;
                        case MosaicButton.MosaicAction.Research:
                            // Research, Items and Friends have no handler: the click is accepted
                            // but opens nothing.
                            break;
                        case MosaicButton.MosaicAction.Army:
                            UnityEngine.Events.UnityAction actionArmy = () =>
                            {
                                GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene( false, GUICanvasWindow.WindowType.ArmyManager, false, false, true, true );
                            };
                            GUIManager.m_Instance.m_WinWait.SwitchBlur( true, actionArmy );
                            break;
                        case MosaicButton.MosaicAction.Items:
                            break;
                        case MosaicButton.MosaicAction.PromoCode:
                            // PromoCode, LanguageSelect, LinkDevice and ChangeName open only while
                            // IsOnMyPlanet is true; otherwise they show the same localized message
                            // from key win_cht_op as a normal message.
                            if( GUIManager.m_MyGameManager.IsOnMyPlanet() )
                            {
                                GUIManager.m_Instance.OpenWindow( GUICanvasWindow.WindowType.PromoCode, true );
                            }
                            else 
                            {
                                GUIEventManager.OnMessageShow( LocalizationManager.GetLocalization( "win_cht_op" ), GUICanvasMessage.Kind.Normal );
                            }
                            break;
                        case MosaicButton.MosaicAction.Achievements:
                            // Achievements, BattleHistory, Shop, Information and PlanetSkins go
                            // through CloseOrHideCurrWinAndOpen, hiding the current window. Guild, News
                            // and Settings use OpenWindow.
                            GUIManager.m_Instance.CloseOrHideCurrWinAndOpen( GUICanvasWindow.WindowType.Achievements, true, false );
                            break;
                        case MosaicButton.MosaicAction.Friends:
                            break;
                        case MosaicButton.MosaicAction.Guild:
                            GUIManager.m_Instance.OpenWindow( GUICanvasWindow.WindowType.GuildManager, true );
                            break;
                        case MosaicButton.MosaicAction.BattleHistory:
                            GUIManager.m_Instance.CloseOrHideCurrWinAndOpen( GUICanvasWindow.WindowType.BattleHistory, true, false);
                            break;
                        case MosaicButton.MosaicAction.News:
                            GUIManager.m_Instance.OpenWindow( GUICanvasWindow.WindowType.News, true );
                            break;
                        case MosaicButton.MosaicAction.InAppShop:
                            GUIManager.m_Instance.CloseOrHideCurrWinAndOpen(GUICanvasWindow.WindowType.Shop, true, false);
                            break;
                        case MosaicButton.MosaicAction.Settings:
                            GUIManager.m_Instance.OpenWindow( GUICanvasWindow.WindowType.Settings, true );
                            break;
                        case MosaicButton.MosaicAction.LanguageSelect:
                            if( GUIManager.m_MyGameManager.IsOnMyPlanet() )
                            {
                                GUIManager.m_Instance.OpenWindow( GUICanvasWindow.WindowType.LanguageSelect, true );
                            }
                            else 
                            {
                                GUIEventManager.OnMessageShow( LocalizationManager.GetLocalization( "win_cht_op" ), GUICanvasMessage.Kind.Normal );
                            }
                            break;
                        case MosaicButton.MosaicAction.LinkDevice:
                            if( GUIManager.m_MyGameManager.IsOnMyPlanet() )
                            {
                                GUIManager.m_Instance.OpenWindow(GUICanvasWindow.WindowType.AccountsManager, true);
                            }
                            else 
                            {
                                GUIEventManager.OnMessageShow( LocalizationManager.GetLocalization( "win_cht_op" ), GUICanvasMessage.Kind.Normal );
                            }
                            break;
                        case MosaicButton.MosaicAction.HelpAndSupport:
                            GUIManager.m_Instance.CloseOrHideCurrWinAndOpen( GUICanvasWindow.WindowType.Information, true, false );
                            break;
                        case MosaicButton.MosaicAction.ChangeName:
                            if( GUIManager.m_MyGameManager.IsOnMyPlanet() )
                            {
                                GUIManager.m_Instance.OpenWindow(GUICanvasWindow.WindowType.ChangeName, true);
                            }
                            else 
                            {
                                GUIEventManager.OnMessageShow( LocalizationManager.GetLocalization( "win_cht_op" ), GUICanvasMessage.Kind.Normal );
                            }
                            break;
                        case MosaicButton.MosaicAction.PlanetSkin:
                            GUIManager.m_Instance.CloseOrHideCurrWinAndOpen( GUICanvasWindow.WindowType.PlanetSkins, true, false );
                            break;
                    }
                }
            }, true);
        }

        /// <summary>
        /// Passes the same off flag to every button, with false as the second argument, so the
        /// whole page switches at once.
        /// </summary>
        public void SwitchButtons(bool off)
        {
            for (int i = 0; i < m_Buttons.Length; i++)
            {
                m_Buttons[i].SwitchButton(off, false);
            }
        }
    }
}
