/*
 * Floating army manager window. It wires the back and escape buttons, publishes localized labels
 * through static fields, clears the building selection and sets its window type on every enable.
 * Back and exit both wait for ButtonClick to allow the action, then turn on the blur. The blur
 * callback runs the transition and turns the blur off. Closing or hiding also closes the last 3D
 * scene, and disabling releases this window's tutorial blocker elements.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUICanvasArmy : GUICanvasFloat
    {
        public BookmarkManager m_BookMan;

        public CommonButton m_BtnEscape;

        public Text m_HdrComing;

        /// <summary>
        /// These static labels are readable from other classes and hold values only after Localize
        /// has run.
        /// </summary>
        public static string m_Select;
        public static string m_Wave;
        public static string m_Level;

        protected override void Awake()
        {
            base.Awake();

            m_BtnBack.onClick.AddListener(Back);
            m_BtnEscape.onClick.AddListener(OnBtnExit);
        }

        public override void Localize()
        {
            m_Select = LocalizationManager.GetLocalization("win_am_sl");
            m_Wave = LocalizationManager.GetLocalization("win_am_w");
            m_Level = LocalizationManager.GetLocalization("win_level");

            m_HdrComing.text = LocalizationManager.c_ComSoon;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Clears any selected building when the window opens, if a building input controller
            // exists.
            if (InputControllerBuildings.m_Instance != null)
                InputControllerBuildings.m_Instance.SelectObject(null);

            // The window type is set on each enable rather than once in Awake.
            m_WType = GUICanvasWindow.WindowType.ArmyManager;
        }

        protected override void Back()
        {
            base.Back();

            GUIManager.m_Instance.ButtonClick(
                delegate (bool allow)
                {
                    if (allow)
                    {
                        UnityEngine.Events.UnityAction act = delegate ()
                        {
                            // Runs once the blur is on; the blur is removed only after the
                            // previous window has been reopened.
                            CloseAndOpenPrev(false);
                            GUIManager.m_Instance.m_WinWait.SwitchBlur(false, null);

                        };
                        GUIManager.m_Instance.m_WinWait.SwitchBlur(true, act);
                    }
                }, true
            );
        }

        protected override void OnBtnExit()
        {
            GUIManager.m_Instance.ButtonClick(
                delegate (bool allow)
                {
                    if (allow)
                    {
                        UnityEngine.Events.UnityAction act = delegate ()
                        {
                            // Runs behind the blur; after switching to the planet or walk GUI, the
                            // blur is removed.
                            GUIManager.m_Instance.ChangeGUIToPlanetOrWalk(false);
                            GUIManager.m_Instance.m_WinWait.SwitchBlur(false, null);
                        };
                        GUIManager.m_Instance.m_WinWait.SwitchBlur(true, act);
                    }
                }, true
            );
        }

        protected override void OnBeforeAnyCloseOrHide()
        {
            base.OnBeforeAnyCloseOrHide();

            // Any close or hide also closes the last 3D scene.
            GUI3DWorld.CloseLastScene();
        }

        protected override void OnDisable()
        {
            // Releases all tutorial UI blocker elements registered for this window.
            m_Tutorial.m_TutUIBlocker.ReleaseAllElements(this);
        }
    }
}
