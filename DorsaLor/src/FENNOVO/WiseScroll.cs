/*
 * Vertical recycling list: a fixed pool of RectTransforms shows a longer data list by moving items
 * that leave the view to the other end and renumbering them. Start measures the button height,
 * computes screen-height thresholds just beyond the view, and raises the init event before the
 * per-item subscription callback, so init listeners can set that callback first. Setup activates
 * as many pool items as there are data items, stacks them, sizes the content and sends each item
 * its data index. OnValueChanged then shifts the window [m_LowerBound, m_UpperBound] of data
 * indices as the content moves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Скроллинг
    /// </summary>
    public class WiseScroll : MonoBehaviour, IInitNotifier
    {
        /// <summary>
        /// Все кнопки
        /// </summary>
        public float            m_Border        = 0f;     // отступ вертикальный
        public float            m_Disp          = 0f;     // дистанция между кнопками
        public List<RectTransform>  m_List;          
        public RectTransform    m_RTrsScrollView;
        public Canvas           m_Canvas;

        public UnityAction<GameObject, int> m_OnElementChangeClbck;
        public UnityAction<GameObject> m_OnSetupSubscriptionClbck;                                
        public UnityAction m_OnScrollMoveClbck;
        /// <summary>
        /// Raised by Start; the explicit interface event and AddInitListener both add to this one
        /// field.
        /// </summary>
        event UnityAction    m_OnInitClbck;
        event UnityAction IInitNotifier.OnInitClbck
        {
            add
            {
                m_OnInitClbck += value;
            }

            remove
            {
                m_OnInitClbck -= value;
            }
        }

        public void AddInitListener(UnityAction ev)
        {
            m_OnInitClbck += ev;
        }

        /// <summary>
        /// Предыдущее значение scrollRect
        /// </summary>
        protected float m_PrevYValue = 1f;
        #region Specific fields
        /// <summary>
        /// Польный контент
        /// </summary>
        protected RectTransform m_RTrsContent;
        /// <summary>
        /// Высота и половина высоты кнопки
        /// </summary>
        protected float m_BtnHeight;
        protected float m_BtnHalfHeight;
        /// <summary>
        /// Значение скролла в данный момент
        /// </summary>
        float m_PixelValue;
        /// <summary>
        /// Положения канвы, при которых элемент пора переносить
        /// </summary>
        protected float m_TopVisMin;
        /// <summary>
        /// Heights in screen units divided by the window scale: an item whose centre is above
        /// m_TopVisMin or below m_BottomVisMin lies fully outside the view, plus one gap.
        /// </summary>
        protected float m_BottomVisMin;
        /// <summary>
        /// Реальная длина по Y
        /// </summary>
        protected float m_ActualHeight;
        /// <summary>
        /// Видимое кол-во элементов
        /// </summary>
        protected int m_VisibleCount;
        /// <summary>
        /// Актульное кол-во элементов
        /// </summary>
        protected int m_ActualCount;
        /// <summary>
        /// Нижняя граница видимого списка
        /// </summary>
        protected int m_LowerBound;
        /// <summary>
        /// Верхняя граница видимого списка
        /// </summary>
        protected int m_UpperBound;
        /// <summary>
        /// Статус
        /// </summary>
        [System.NonSerialized]
        public bool m_Initialized = false;
        #endregion
        #region Events
        private void OnInit()
        {
            if(m_OnInitClbck != null)
            {
                m_OnInitClbck();
            }
        }

        private void OnElementChange(GameObject gobj, int index)
        {
            if(m_OnElementChangeClbck != null)
            {
                m_OnElementChangeClbck(gobj, index);
            }
        }

        private void OnSetupItemSubscription(GameObject gobj)
        {
            if(m_OnSetupSubscriptionClbck != null)
            {
                m_OnSetupSubscriptionClbck(gobj);
            }
        }

        private void OnScrollMove()
        {
            if(m_OnScrollMoveClbck != null)
            {
                m_OnScrollMoveClbck();
            }
        }
        #endregion
        /// <summary>
        /// Start
        /// </summary>    
        private void Start()
        {
            m_RTrsContent = transform as RectTransform;
            // The first pool item sets the height used for every step, so the pool must not be
            // empty and all items are treated as equal in height.
            m_BtnHalfHeight = m_BtnHeight = m_List[0].sizeDelta.y;
            m_BtnHalfHeight /= 2f;

            var pos_d = Translate(m_RTrsScrollView.position);
            // Projecting to screen space and dividing by m_WinScale gives the same units that
            // OnValueChanged uses for item positions.
            var y_d = pos_d.y / GUIManager.m_Instance.m_WinScale;
            m_TopVisMin = y_d + m_RTrsScrollView.sizeDelta.y / 2 + m_BtnHalfHeight + m_Disp;
            m_BottomVisMin = y_d - m_RTrsScrollView.sizeDelta.y / 2 - m_BtnHalfHeight - m_Disp;

            m_Initialized = true;
            OnInit();            
            SetupSubscription();
        }

        /// <summary>
        /// Начало
        /// </summary>
        public void TryInit(float winScale)
        {
            
        }
        /// <summary>
        /// Первоначальная настройка видимого списка
        /// </summary>
        protected void SetupSubscription()
        {
            for (int i = 0; i < m_List.Count; i++)
            {
                OnSetupItemSubscription(m_List[i].gameObject);
            }
        }
        /// <summary>
        /// Установка элементов
        /// <param name="actualCount">Реальное кол-во явлений</param>
        /// </summary>
        public void Setup(int actualCount)
        {
            if(!m_Initialized)
            {
                return;
            }
            m_ActualCount = actualCount;                          
            for (int i = 0; i < m_List.Count; i++)            
                m_List[i].gameObject.SetActive(i < m_ActualCount); // Чтобы соответствовать списку

            PlaceElementsInScroll();            
            /* Высота скролла */
            m_ActualHeight = m_BtnHeight * m_ActualCount + (m_ActualCount - 1) * m_Disp + 2 * m_Border;
            float resY = m_RTrsScrollView.sizeDelta.y - m_ActualHeight;
            /* Ставим контент на уровне поля */
            m_RTrsContent.offsetMin = new Vector2(0f, resY);
            m_RTrsContent.offsetMax = new Vector2(0f,0f);
            /* Границы видимого списка */               
            m_LowerBound = 0; // Элементов меньше чем видимо
            // With 10 data items and a pool of 7 the window is 0..6; with 3 items it is 0..2; with
            // none the upper bound is -1.
            m_UpperBound = (m_ActualCount > m_List.Count) ? (m_List.Count - 1) : (m_ActualCount - 1);
            for (int i = 0; i < m_List.Count; i++)
            {
                if (m_List[i].gameObject.activeSelf)
                    OnElementChange(m_List[i].gameObject, i);
            }                                         
            /* прошлый контент */            
            m_PrevYValue = 0f;            
        }

        /// <summary>
        /// Расположение элементов
        /// </summary>
        protected void PlaceElementsInScroll()
        {
            float posY = 0f;
            for (int i = 0; i < m_List.Count; i++)
            {
                if (!m_List[i].gameObject.activeSelf)
                    continue;

                if (i == 0){
                    // The first centre is half a height below the border, and each next one is one
                    // height and one gap lower: border 20, height 100 and gap 10 give -70, -180,
                    // -290.
                    posY  = -m_Border - m_List[i].sizeDelta.y / 2;
                }
                else
                {
                    posY = m_List[i - 1].anchoredPosition.y - m_List[i - 1].sizeDelta.y - m_Disp;
                }
                m_List[i].anchoredPosition = new Vector2(0, posY);
            }
        }


        /// <summary>
        /// Получить границы
        /// </summary>
        public void CurrentBounds(out int min, out int max)
        {
            min = m_LowerBound;
            max = m_UpperBound;
        }
        /// <summary>
        /// Уведомить элемент со смещением
        /// </summary>
        void NotifyWindow(int elemInd,int bound)
        {
            OnElementChange(m_List[elemInd].gameObject, bound);
        }
        /// <summary>
        /// позиционирование
        /// </summary>
        public void OnValueChanged(Vector2 value)
        {
            if (!m_Initialized)
                return;
            
            // Recycling only runs when the data fills the pool; otherwise moves larger than 5
            // pixels are only reported.
            if (m_ActualCount >= m_List.Count)
            {
                RectTransform trsElement;
                m_PixelValue = m_RTrsContent.offsetMax.y;
                // A larger offsetMax.y means the content moved up and reveals later data, so the
                // top slot is tested for recycling.
                if (m_PixelValue > (m_PrevYValue + 5f)) //>
                {
                    // Example: pool 7, data 20, window 0..6. Once slot 0 passes m_TopVisMin it
                    // moves below the last slot, the window becomes 1..7, and that item is told to
                    // show data item 7. The loop stops at the last data index or at the first item
                    // still in view.
                    while (m_UpperBound < m_ActualCount - 1)
                    {
                        var pos_d = Translate(m_List[0].position);
                        var y_d = pos_d.y / GUIManager.m_Instance.m_WinScale;
                        if (y_d > m_TopVisMin)
                        {
                            trsElement = m_List[0];
                            m_List.RemoveAt(0);
                            m_List.Add(trsElement);
                            // Placed one height and one gap below the item that is now second to
                            // last, the previous bottom.
                            trsElement.anchoredPosition = new Vector2(0f, m_List[m_List.Count - 2].anchoredPosition.y - m_BtnHeight - m_Disp);
                            m_LowerBound++;
                            m_UpperBound++;
                            NotifyWindow(m_List.Count - 1, m_UpperBound);
                        }
                        else
                        {
                            break;
                        }                        
                    }
                    // m_PrevYValue only advances after a move of more than 5 pixels, so slow drags
                    // accumulate until they cross that margin.
                    m_PrevYValue = m_PixelValue;
                    OnScrollMove(); 
                }
                else if (m_PixelValue < (m_PrevYValue - 5f)) // <
                {
                    // Mirror of the upward case: the bottom slot moves to the top and takes data
                    // index m_LowerBound after the decrement.
                    while (m_LowerBound > 0)
                    {
                        var pos_d = Translate(m_List[m_List.Count-1].position);
                        var y_d = pos_d.y / GUIManager.m_Instance.m_WinScale;
                        if (y_d < m_BottomVisMin)
                        {
                            trsElement = m_List[m_List.Count - 1];
                            m_List.RemoveAt(m_List.Count - 1);
                            m_List.Insert(0, trsElement);
                            trsElement.anchoredPosition = new Vector2(0f, m_List[1].anchoredPosition.y + m_BtnHeight + m_Disp);
                            m_LowerBound--;
                            m_UpperBound--;
                            NotifyWindow(0, m_LowerBound);
                        }
                        else
                        {                            
                            break;
                        }                        
                    }
                    m_PrevYValue = m_PixelValue;
                    OnScrollMove(); 
                }
            }
            else
            {
                m_PixelValue = m_RTrsContent.offsetMax.y;
                if (m_PixelValue > (m_PrevYValue + 5f) || m_PixelValue < (m_PrevYValue - 5f))
                {
                    OnScrollMove();
                    m_PrevYValue = m_PixelValue;
                }
            }
        }
        /// <summary>
        /// Форсированное обновление элемента по индексу
        /// </summary>
        public void ForceElementToUpdate(int index)
        {
            // Converts a data index to its pool slot: with m_LowerBound 4, index 6 is slot 2. An
            // index whose slot falls outside the pool matches nothing, and no notification is
            // sent.
            int icache = index - m_LowerBound;
            for (int i = 0; i < m_List.Count; i++)
            {
                if(i == icache)
                {
                    NotifyWindow(i, index);
                    break;
                }
            }
        }
        /// <summary>
        /// Транслировать положение трансформа
        /// </summary>
        private Vector3 Translate(Vector3 position)
        {
            // With a camera on the canvas, the world position is projected to screen pixels;
            // otherwise it is returned unchanged.
            if (m_Canvas != null)
                if (m_Canvas.worldCamera != null)
                    return RectTransformUtility.WorldToScreenPoint(m_Canvas.worldCamera, position);
            return position;
        }
        /// <summary>
        /// Элемент по id
        /// </summary>
        public GameObject GetElementWithID(int index)
        {
            // Takes a pool slot, not a data index; after recycling, slot 0 holds data index
            // m_LowerBound.
            return m_List[index].gameObject;
        }
    }
}
