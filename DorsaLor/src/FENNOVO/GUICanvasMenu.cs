/*
 * Menu window, a full-screen canvas tagged with the Menu window type. Awake sets that type before
 * the base setup runs and connects the back button to Back and the escape button to OnBtnExit.
 * Showing the menu clears any building selection. Hiding it releases the elements this window
 * registered with the tutorial UI blocker. Back asks GUIManager for permission before switching to
 * the Planet window, while escape returns to the previous window.
 */
using UnityEngine;
using UnityEngine.Events;

namespace FENNOVO
{
    /// <summary>
    /// 菜单窗口
    /// </summary>
    public class GUICanvasMenu : GUICanvasFullScreen
    {
        public MosaicScroll m_MosaicScroll;
        public UnityEngine.UI.CommonButton m_BtnEscape;

        protected override void Awake()
        {
            // The type is assigned before base.Awake() so the base setup already sees the Menu
            // type.
            m_WType = WindowType.Menu;
            base.Awake();

            //按钮添加事件监听
            m_BtnBack.onClick.AddListener(Back);
            m_BtnEscape.onClick.AddListener(OnBtnExit);
        }

        //翻译
        public override void Localize()
        {
        }

        /// <summary>
        /// 窗口开启时调用
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            // The building input controller may not exist; when it does, its selection is set to
            // null while the menu is shown.
            if (InputControllerBuildings.m_Instance != null)
            {
                InputControllerBuildings.m_Instance.SelectObject(null);
            }
        }

        
        /// <summary>
        /// 检测引导是否可以自动跳转
        /// </summary>
        private void TryToGuideTutorial()
        {
            // Without an active tutorial there is nothing to block or point at.
            if (m_Tutorial == null)
                return;

            // HireArmy registers the back button with the blocker. None releases every element
            // this window registered. Any other tutorial releases them and points a down arrow at
            // the back button.
            switch(m_Tutorial.TType)
            {
                case GUITut.Tut.HireArmy:      
                    UnityEngine.UI.MosaicButton item = null;                                    
                    m_Tutorial.m_TutUIBlocker.AddElement(this, m_BtnBack);

                    //因为是在该窗口上，所以不需要准备
                    if (item != null)
                    {
                        m_Tutorial.m_Arrow.StartAnimation(GetCanParentScale(), item.m_RTransform,
                                                            GUIArrow.AnimationType.Down, true);
                        m_Tutorial.m_Focus.StartFocus(item.m_RTransform, GetCanParentScale(), false, false, true);
                    }
                    break;
                //无
                case GUITut.Tut.None:
                    m_Tutorial.m_TutUIBlocker.ReleaseAllElements(this);
                    break;
                //其他引导
                default:
                    m_Tutorial.m_TutUIBlocker.ReleaseAllElements(this);
                    m_Tutorial.m_Arrow.StartAnimation(GetCanParentScale(), m_BtnBack.m_RTransform, GUIArrow.AnimationType.Down, false);                    
                    break;
            }
        }

        /// <summary>
        /// 返回按钮
        /// </summary>
        protected override void Back()
        {
            GUIManager.m_Instance.ButtonClick((allow) =>
                    {
                        // The window switch happens only when the manager's callback reports the
                        // click as allowed.
                        if (allow)
                            CloseAndOpen(WindowType.Planet, true);
                    }, true);
        }

        protected override void OnBtnExit()
        {
            CloseAndOpenPrev(true);
        }

        protected override void OnDisable()
        {
            // This releases the blocker elements registered under this window so none stay blocked
            // after it closes.
            if (m_Tutorial != null)
                m_Tutorial.m_TutUIBlocker.ReleaseAllElements(this);
        }
    }
}
