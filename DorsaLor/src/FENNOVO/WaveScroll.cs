/*
 * Lays out shop buttons in a horizontal scroll and bends their row into a wave. Each button's X is
 * fixed along the content, while its Y is computed from its on-screen X by GetYPosition whenever
 * the content scrolls. Setup works only after Start has created the list; it sizes the content,
 * instantiates the prefab count times and hands each button to the subscription callback. Dragging
 * restores a button's X, and crossing the border onto a surface point raises the construct
 * callback and clears every button. Clear, also run on disable, raises the clear callback and
 * destroys all buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace FENNOVO
{
    #region Wave scroll      
    public class WaveScroll : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// Phase offset: at the left edge of the band the cosine is 0, which puts the button
        /// halfway up.
        /// </summary>
        private const float m_HalfPi        = Mathf.PI / 2f;
        /// <summary>
        /// The band from m_MinDisp to m_MaxDisp screen widths spans half a cosine period.
        /// </summary>
        private const float m_RadianInterval= Mathf.PI;
        #region Settings
        public ScrollRect   m_ScrollRect;
        public RectTransform m_RTrsScroll;
        public RectTransform m_RTrsContent;
        public UnityAction m_OnInitClbck;
        public UnityAction<ShopButton,int> m_OnSetupSubscriptionClbck;
        public UnityAction<ShopButton, Vector3> m_OnItemConstructClbck;
        public UnityAction<ShopButton> m_OnRefreshClbck;
        public UnityAction<ShopButton> m_OnTutorialClbck;
        public UnityAction<ShopButton> m_OnClearClbck;
        public event UnityAction<ShopButton,bool> m_OnBtnNeedHelp;
        #endregion
        /// <summary>
        /// Хтатус
        /// </summary>
        [System.NonSerialized]
        public bool m_Initialized = false;
        /// <summary>
        /// Все кнопки
        /// </summary> 
        public List<ShopButton> m_List;
        /// <summary>
        /// Отступ
        /// </summary>        
        public float            m_Border         = 0f; 
        /// <summary>
        /// Дистанция
        /// </summary>
        public float            m_Displacement   = 0f;
        /// <summary>
        /// Параметр линии - смещение
        /// </summary>
        public float            m_MaxDisp        = 1f;
        /// <summary>
        /// Both bounds are fractions of Screen.width; the defaults 0 and 1 make the band the whole
        /// screen width.
        /// </summary>
        public float            m_MinDisp        = 0f;
        /// <summary>
        /// Ширина и половина | Высота и половина элемента шопа
        /// </summary>
        public float            m_Width;
        public float            m_HalfWidth;
        public float            m_Height;
        public float            m_HalfHeight;
        /// <summary>
        /// Local X of a dragged button when its drag began, restored by OnEndDrag; m_DetachButton
        /// names that button and is null when none is dragged.
        /// </summary>
        float m_DetachButtonPosX = 0f;
        ShopButton m_DetachButton;
        ICanParentScale m_Parent;
        #endregion
        /// <summary>
        /// События
        /// </summary>
        private void OnInit()
        {
            if(m_OnInitClbck != null)
            {
                m_OnInitClbck();
            }
        }
        private void OnSetupSubscription(ShopButton sbtn, int index)
        {
            if(m_OnSetupSubscriptionClbck != null)
            {
                m_OnSetupSubscriptionClbck(sbtn, index);
            }
        }
        public void OnItemConstruct(ShopButton sbtn, Vector3 bPos)
        {
            if (m_OnItemConstructClbck != null)
            {
                m_OnItemConstructClbck(sbtn, bPos);
            }
        }

        private void OnRefresh(ShopButton sbtn)
        {
            if(m_OnRefreshClbck != null)
            {
                m_OnRefreshClbck(sbtn);
            }
        }

        private void OnTutorial(ShopButton sbtn)
        {
            if(m_OnTutorialClbck != null)
            {
                m_OnTutorialClbck(sbtn);
            }
        }

        private void OnClear(ShopButton sbtn)
        {
            if(m_OnClearClbck != null)
            {
                m_OnClearClbck(sbtn);
            }
        }            
        /// <summary>
        /// Start
        /// </summary>       
        private void Start()
        {
            // The list is created here, so Setup, Refresh, Tutorial and Clear check m_Initialized
            // to avoid running before Start.
            m_List = new List<ShopButton>();
            
            m_Initialized = true;
            OnInit();
        }
        /// <summary>
        /// Установка
        /// </summary>
        public void Setup(int count, PrefabUnsorted prfType, ICanParentScale parent)
        {
            if (!m_Initialized)
                return;

            m_Parent = parent;

            var rbn = PrefabManager.LoadUnsortedPrefab(prfType) as GameObject;
            GameObject trbn;
            var rt = rbn.GetComponent<RectTransform>();
            m_Width = rt.sizeDelta.x;
            m_HalfWidth = m_Width / 2f;
            m_Height = rt.sizeDelta.y;
            m_HalfHeight = m_Height / 2f;

            // Total content width: border 10, four 100-wide buttons and gaps of 20 give 20 + 400 +
            // 60 = 480. With a parent width of 300, the content's right offset becomes 180.
            var w = m_Border * 2f + count * m_Width + (count - 1) * m_Displacement;
            var c = w - m_Parent.GetWidth();
            m_RTrsContent.offsetMin = new Vector2(0f, 0f);
            m_RTrsContent.offsetMax = new Vector2(c, 0f);

            if (rbn != null)
            {
                for (int i = 0; i < count; i++)
                {
                    trbn = Instantiate(rbn);
                    var shopbutton = trbn.GetComponent<ShopButton>();
                    if (shopbutton != null)
                    {

                        // Passing false keeps the prefab's local values, so the anchored position
                        // set below is relative to the content.
                        shopbutton.m_RTransform.SetParent(m_RTrsContent, false);
                        m_List.Add(shopbutton);
                        shopbutton.m_ParentScroll = this;
                        // Button centres: border 10, width 100 and gap 20 put button 0 at 60 and
                        // button 1 at 180.
                        m_List[i].m_RTransform.anchoredPosition = new Vector2(m_Border + m_HalfWidth + i * (m_Displacement + m_Width), 0f);
                        // The subscription callback runs after X is placed and before Y, which is
                        // derived from the world X produced by that placement.
                        OnSetupSubscription(m_List[i],i);
                        
                        m_List[i].m_RTransform.anchoredPosition = new Vector2(m_List[i].m_RTransform.anchoredPosition.x, GetYPosition(m_List[i].m_RTransform.position.x));
                        if (m_List[i].NotAvailable)
                            continue;
                    }
                }
            }

        }
        #region ShopButton forwarding
        private void OnBtnNeedHelp(ShopButton arg0, bool arg1)
        {
            if(m_OnBtnNeedHelp != null)
            {
                m_OnBtnNeedHelp(arg0, arg1);
            }
        }
        #endregion
        #region Placing buttons processing
        /// <summary>
        /// При смещении контента
        /// </summary>
        public void OnValueChanged(Vector2 value)
        {
            // Y positions come from each button's current on-screen X, not from the passed value.
            if (m_List.Count == 0)
                return;

            PlaceElementsInScroll();
        }
        /// <summary>
        /// Расположение элементов
        /// </summary>
        void PlaceElementsInScroll()
        {
            
            for (int i = 0; i < m_List.Count; i++)
            {                
                m_List[i].m_RTransform.anchoredPosition = new Vector2(m_List[i].m_RTransform.anchoredPosition.x, GetYPosition(m_List[i].m_RTransform.position.x));
            }
        }
        public float GetYPosition(float posX)
        {
            // kx maps the band onto π/2 to 3π/2. Example: screen width 1000, band 0 to 1, half
            // height 50, scroll height 250. X 0 and 1000 give cos 0 and Y 150; X 500 gives cos -1
            // and Y 50, the lowest point. Outside the band Y climbs, reaching 250 half a band
            // beyond either edge.
            var kx = m_HalfPi + (posX - m_MinDisp * Screen.width) * m_RadianInterval / ((m_MaxDisp - m_MinDisp) * Screen.width);
            var by = m_HalfHeight + (m_RTrsScroll.sizeDelta.y - m_HalfHeight) * ((Mathf.Cos(kx) + 1) / 2);
            return by;
        }
        #endregion
        #region Shop button events
        void OnStartDrag(ShopButton sbtn)
        {
            // Local X is recorded so OnEndDrag can return the button to its slot.
            m_DetachButtonPosX = sbtn.m_RTransform.localPosition.x;
            m_DetachButton = sbtn;
        }

        void OnEndDrag(ShopButton sbtn)
        {
            // Ignores end events from any button other than the one whose drag was recorded.
            if (m_DetachButton != sbtn)
                return;
            var pos = sbtn.m_RTransform.localPosition;
            pos.x = m_DetachButtonPosX;
            sbtn.m_RTransform.localPosition = pos;
            // Y is recomputed from the restored X so the button sits back on the wave.
            sbtn.m_RTransform.anchoredPosition = new Vector2(sbtn.m_RTransform.anchoredPosition.x, GetYPosition(sbtn.m_RTransform.position.x));
            m_DetachButton = null;
        }

        void OnCrossBorder(ShopButton sbtn)
        {
            if (m_DetachButton != sbtn)
                return;

            bool isIn;
            // isIn reports whether the cursor projects onto the surface; the build is requested at
            // the projected point only then.
            var point = GUIManager.m_MyGameManager.m_PhysicsManager.GetProjectionOfThePointOnSurface(Input.mousePosition, out isIn);

            if (isIn)
            {
                OnItemConstruct(sbtn, point);
                // Destroys every button, not just the dragged one, and resets the drag state.
                Clear();
            }
        }
        #endregion

        public void Refresh()
        {
            if (!m_Initialized)
                return;
            for (int i = 0; i < m_List.Count; i++)
            {
                OnRefresh(m_List[i]);
            }
        }
        public void Tutorial()
        {
            if (!m_Initialized)
                return;
            for (int i = 0; i < m_List.Count; i++)
            {
                OnTutorial(m_List[i]);
            }
        }
        /// <summary>
        /// Возвращает ссылку на кнопку постройки
        /// </summary>
        public RectTransform GetBuildingButton(BuildingType btype)
        {
            foreach (var button in m_List)
                if (button.m_BType == btype)
                    return button.m_RTransform;
            // Returns the first button with a matching building type, or null.
            return null;
        }
        /// <summary>
        /// При выключении
        /// </summary>
        void OnDisable()
        {
            Clear();
        }

        /// <summary>
        /// Очистка
        /// </summary>
        public void Clear()
        {
            if (!m_Initialized)
                return;
            
            for (int i = 0; i < m_List.Count; i++)
            {
                // Logs a destroyed entry by its index but still goes on to notify and destroy it.
                if (m_List[i].gameObject == null)
                    Debug.LogError("i=null " + i);

                // Listeners are told before Destroy, while the button still exists.
                OnClear(m_List[i]);
                Destroy(m_List[i].gameObject);
            }                
            m_List.Clear();
            m_DetachButtonPosX = 0f;
            m_DetachButton = null;
        }
        

    }
    #endregion
}
