/*
 * Clickable overlay for one selectable hero on the hero-pick screen. Awake registers a
 * pointer-click entry on the EventTrigger. Clicks are dropped while the hero is locked; otherwise
 * they play a button sound and pass this component to m_OnClickClbck. SetInfo stores the hero
 * type, object and lock flag, localizes the name, then calls UpdateInfoPos. UpdateInfoPos projects
 * fixed per-type bounds through the camera to size the click area, place the name label and set
 * the arrow point. It relies on SetInfo having set m_GObject and m_TType first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DorsaLor.Utilities;

namespace FENNOVO
{
	/// <summary>
	/// Информация о кнопки выбора персонажа на окне PickHeroType
	/// </summary>
	public class PickCharInfo : MonoBehaviour 
	{
        #region Private Fields
        /// <summary>
        /// Поле имени
        /// </summary>
        public Text m_CharName;

        /// <summary>
        /// Компонент текста имени
        /// </summary>
        public RectTransform m_RTrsCharName;

        /// <summary>
        /// Тригер для обработки кликов
        /// </summary>
        public EventTrigger m_EventTrigger;

        /// <summary>
        /// Компонент триггера
        /// </summary>
        public RectTransform m_RTrsEventTrigger;

        /// <summary>
        /// Функция клика
        /// </summary>
        public UnityAction<PickCharInfo> m_OnClickClbck;
          
        /// <summary>
        /// Точка для стрелки выбора
        /// </summary>
        [NonSerialized]
        public Vector3 m_ArrowPoint;

        /// <summary>
        /// Тип
        /// </summary>
        [NonSerialized]
        public HeroType m_TType;

        /// <summary>
        /// Заблокирован
        /// </summary>
        private bool m_Locked;

        /// <summary>
        /// Игровой объект персонажа
        /// </summary>
        private GameObject m_GObject;
        #endregion

        #region Public Methods
        /// <summary>
        /// Инициализация
        /// </summary>
        private void Awake()
        {
            var entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;

            entry.callback.AddListener((data) => OnPointerClick(data));
            m_EventTrigger.triggers.Add(entry);
        }

        /// <summary>
        /// Клик на объекте
        /// </summary>
        private void OnPointerClick(BaseEventData data)
        {
            // проверка разрешения
            if (m_Locked)
            {
                return;
            }

            // Воспроизведение звука
            PlanetAmbientSounds.PlayButtonClick();

            if (m_OnClickClbck != null)
            {
                m_OnClickClbck(this);
            }
        }

        /// <summary>
        /// Свойства контента
        /// </summary>
        public void SetInfo(GameObject gobj, HeroType ttype, bool block, float winScale, float winHeight, float winWidth)
        {
            m_TType = ttype;
            m_GObject = gobj;
            m_CharName.text = LocalizationManager.GetHeroLocalization(m_TType);
            m_Locked = block;

            UpdateInfoPos(winScale, winHeight, winWidth);
        }

        /// <summary>
        /// Обновление позиции информации относитльно камеры
        /// </summary>
        public void UpdateInfoPos(float winScale, float winHeight, float winWidth)
        {
            // If the hero object has no renderer, the method returns before touching the arrow
            // point or any UI.
            Renderer renderer = m_GObject.GetComponentInChildren<Renderer>();
            if (renderer == null)
            {
                return;
            }

            Vector3 min = Vector3.zero;
            Vector3 max = Vector3.zero;
           
            // Bounds come from fixed constants per hero type. Any other type leaves both at zero,
            // so the click area and label collapse onto the screen projection of the world origin.
            switch( m_TType)
            {
                case HeroType.Destruction:
                    {
                        min = GUICharPositions.c_FireBoundsMin;
                        max = GUICharPositions.c_FireBoundsMax;
                    }
                    break;

                case HeroType.Monk:
                    {
                        min = GUICharPositions.c_WaterBoundsMin;
                        max = GUICharPositions.c_WaterBoundsMax;
                    }
                    break;

                case HeroType.Ninja:
                    {
                        min = GUICharPositions.c_HumanBoundsMin;
                        max = GUICharPositions.c_HumanBoundsMax;
                    }
                    break;
            }

            m_ArrowPoint = m_GObject.transform.position;
            // The arrow point keeps the hero's x and z but sits 0.15 world units below the top of
            // that type's bounds.
            m_ArrowPoint.y = max.y - 0.15f;

            min = CameraTracker.m_Camera.WorldToScreenPoint(min);
            max = CameraTracker.m_Camera.WorldToScreenPoint(max);

            // Screen pixels are divided by the window scale to get canvas units; with scale 2, a
            // screen x of 800 becomes 400.
            min /= winScale;
            max /= winScale;

            //обновление индикатора клика

            m_RTrsEventTrigger.sizeDelta = new Vector2((max.x - min.x) / 2, max.y - min.y);
            // The click area is half the projected width and the full projected height, centred on
            // the bounds; for min (100,50) and max (300,250) it is 100 by 200 at (200,150).
            m_RTrsEventTrigger.anchoredPosition = min + (max - min) / 2f;

            //обновление позиции имени персонажа
            Vector2 pos = new Vector2(m_RTrsEventTrigger.anchoredPosition.x, max.y);

            // The name is placed at the click area's x and the top of the bounds, then clamped so
            // the label stays inside the window; with window height 100 and label height 20, y is
            // held between 10 and 90.
            pos.y = Mathf.Clamp(pos.y, m_RTrsCharName.sizeDelta.y / 2, winHeight - m_RTrsCharName.sizeDelta.y / 2);
            pos.x = Mathf.Clamp(pos.x, m_RTrsCharName.sizeDelta.x / 2, winWidth - m_RTrsCharName.sizeDelta.x / 2);
            m_RTrsCharName.anchoredPosition = pos;
        }
        #endregion
    }
}
