/*
 * A radial ping menu for the arena map. When enabled, it places itself under the pointer. On each
 * LateUpdate it tracks the pointer, picks one of four pings from the direction to the start point
 * (or the close state inside a small radius), highlights the matching part and stretches a line to
 * the pointer. CloseCircle either just hides the menu or sends the selected ping to GUIArenaMap
 * with a target position. That target comes from a map click made while the menu was open, or else
 * from projecting the menu's own position into the world.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Collections.Generic;

namespace FENNOVO
{
    public class PingCircleInfo : MonoBehaviour, ILocalizable
    {
        public RectTransform m_ParentWindow = null;
        public Color m_DefaultColor;
        public GUIArenaMap m_GuiArenaMap = null;
        public UILineRenderer m_Line = null;
        public RectTransform m_CloseCircle = null;
        public Image m_CloseCircleGlow = null;
        public List<ArenaMapClickHandler> m_ClickHandlers = null;
        public List<PingCirclePartInfo> m_CirclesParts = null;
        Canvas m_Canvas;
        Vector2 m_StartPosition;
        Vector2 m_CurrentPosition;
        RectTransform m_RectTransform = null;
        bool m_IsOpen = false;
        /// <summary>
        /// The dead zone is compared as the squared length of (15,15), which is 450, so pointer
        /// offsets shorter than about 21.2 local units count as close.
        /// </summary>
        readonly Vector2 m_CloseRadius = Vector2.one * 15;
        bool m_IsClose = true;
        /// <summary>
        /// Count marks "no ping selected", and no part lights up for it unless a part has that
        /// type.
        /// </summary>
        ArenaManager.ClientArenaMessageType m_SelectedPing;
        bool m_IsClickOnMap = false;
        Vector2 m_MapClickPos;
        Vector2 m_LinePoint;

        public bool IsOpen
        {
            get { return m_IsOpen; }
        }

        protected void Awake()
        {
            m_RectTransform = GetComponent<RectTransform>();

            // Map clicks are only recorded here and are used later by CloseCircle.
            foreach (var item in m_ClickHandlers)
            {
                item.OnMapClickAction += OnMapClickAction;
            }
        }

        private void OnMapClickAction(Vector2 pos)
        {
            m_IsClickOnMap = true;
            m_MapClickPos = pos;
        }

        void LateUpdate()
        {
            // The pointer is converted into m_ParentWindow space, the same space as
            // m_StartPosition, so the two can be compared.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_ParentWindow,
                  Input.mousePosition, CameraTracker.m_Camera, out m_CurrentPosition);
            SetSelectedPart();
            ShowLine();
        }

        private void ShowLine()
        {
            // Unlike m_CurrentPosition, this point is in the menu's own local space. Only
            // Points[1] moves, so the line needs at least two points.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_RectTransform,
                  Input.mousePosition, CameraTracker.m_Camera, out m_LinePoint);
            m_Line.Points[1] = m_LinePoint;
            m_Line.SetVerticesDirty();
        }

        void OnDisable()
        {
            // Clearing the flag drops a map click that CloseCircle never used.
            m_IsOpen = false;
            m_IsClickOnMap = false;
        }

        void OnEnable()
        {
            m_IsOpen = true;
            // Nothing is selected until the first LateUpdate classifies the pointer.
            m_SelectedPing = ArenaManager.ClientArenaMessageType.Count;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_ParentWindow,
                  Input.mousePosition, CameraTracker.m_Camera, out m_StartPosition);

            m_RectTransform.localPosition = m_StartPosition;
        }

        private void SetSelectedPart()
        {
            m_IsClose = (m_StartPosition - m_CurrentPosition).sqrMagnitude < m_CloseRadius.sqrMagnitude;
            // The sectors are 90 degrees wide. For example, 90 gives Danger, 180 gives
            // AttackThePoint, 270 gives Help, and angles below 45 or above 315 give OnMyWay. A
            // boundary such as 135 falls to the earlier branch.
            var angle = m_StartPosition.AngleTo(m_CurrentPosition);
            if (!m_IsClose)
            {
                if (angle >= 45 && angle <= 135)
                {
                    m_SelectedPing = ArenaManager.ClientArenaMessageType.Danger;
                }
                else if (angle >= 135 && angle <= 225)
                {
                    m_SelectedPing = ArenaManager.ClientArenaMessageType.AttackThePoint;
                }
                else if (angle >= 225 && angle <= 315)
                {
                    m_SelectedPing = ArenaManager.ClientArenaMessageType.Help;
                }
                else
                {
                    m_SelectedPing = ArenaManager.ClientArenaMessageType.OnMyWay;
                }
                SetSelectedClose(false);
            }
            else
            {
                m_SelectedPing = ArenaManager.ClientArenaMessageType.Count;
                SetSelectedClose(true);
            }

            SelectPartByType(m_SelectedPing);
        }

        void SetSelectedClose(bool state)
        {
            m_CloseCircle.localScale = state ? Vector3.one * 1.1f : Vector3.one;
            m_CloseCircleGlow.ShowElement(state);
        }

        void SelectPartByType(ArenaManager.ClientArenaMessageType type)
        {
            foreach (var item in m_CirclesParts)
            {
                item.SetSelected(item.m_Type == type);
            }
        }

        public void CloseCircle(bool closeWithoutPing = false)
        {
            // Releasing inside the dead zone, or passing closeWithoutPing, hides the menu without
            // sending anything.
            if (m_IsClose || closeWithoutPing)
            {
                gameObject.SetActive(false);
                return;
            }

            // The ping type is sent first, then the map receives a target position.
            m_GuiArenaMap.OnPingButtonAction(m_SelectedPing);
            if (m_IsClickOnMap)
            {
                m_GuiArenaMap.OnMapClick(m_MapClickPos);
                m_IsClickOnMap = false;
            }
            else
            {
                // With no map click, the menu's world position is turned into a screen point and
                // projected through PhysicsManager to get the target.
                PhysicsManager physicsManager = GameManager.GetGameManager().m_PhysicsManager;
                Vector2 screenPos = CameraTracker.m_Camera.WorldToScreenPoint(m_RectTransform.transform.position);
                Vector3 hitPos = physicsManager.GetProjectionOfThePoint(screenPos);
                m_GuiArenaMap.OnMapClick(hitPos);
            }

            gameObject.SetActive(false);
        }

        public void Localize()
        {
            foreach(var part in m_CirclesParts)
            {
                part.Localize();
            }
        }
    }
}
