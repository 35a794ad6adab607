/*
 * Lists the other active portals reachable from the current one and reports the chosen pair to the
 * player. Awake initialises each room entry and routes its click to RoomClick. ResolveRooms finds
 * the current portal's index in the arena object list and stores it as the start. It then hides
 * every room and fills rooms in order with each other active ScenePortal. RoomClick finds the
 * clicked portal in the same list and passes start and destination indices, so both rely on that
 * list keeping its order between calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using FENNOVO;

namespace FENNOVO
{
    public class PnlPortals : MonoBehaviour
    {
        public PortalRoomInfo[] m_Rooms;

        /// <summary>
        /// Index of the current portal in the arena object list, used as the origin by RoomClick.
        /// </summary>
        short m_Start;


        void Awake()
        {
            for(int i = 0; i < m_Rooms.Length; ++i)
            {
                m_Rooms[i].Init();
                m_Rooms[i].AddRoomClickListener(RoomClick);
            }
        }

        public void SwitchPanel(bool on)
        {
            gameObject.SetActive(on);
        }

        void SwitchAllRooms(bool on)
        {
            for(int i = 0; i < m_Rooms.Length; ++i)
            {
                m_Rooms[i].gameObject.SetActive(on);
            }
        }

        public void ResolveRooms(ScenePortal currPortal)
        {
            SwitchPanel(true);

            List<ArenaObject> allPortals = GUIManager.m_MyGameManager.m_ArenaManager.GetAllArenaObjects();
            if (allPortals == null)
            {
                SwitchPanel(false);
                return;
            }

            short index = -1;

            // No break, so if the portal appears twice the last index wins.
            for (short i = 0; i < allPortals.Count; ++i)
            {
                if (allPortals[i] == currPortal)
                    index = i;
            }

            if (index == -1)
            {
                SwitchPanel(false);
                return;
            }
            //--- index now contains the index of the start portal ----

            m_Start = index;


            //hide all rooms
            SwitchAllRooms(false);

            //resolve the available to us
            int portalRoom = 0;
            // Rooms are filled from 0 without gaps; rooms past the last other active portal stay
            // hidden.
            for (short i = 0; i < allPortals.Count; ++i)
            {
                ScenePortal portUsed = allPortals[i] as ScenePortal;
                if (portUsed != null && portUsed.IsPortalActive())
                {
                    if (portUsed != currPortal)
                    {
                        //enable room
                        m_Rooms[portalRoom].gameObject.SetActive(true);
                        // Binds this room to the portal it will report on click.
                        m_Rooms[portalRoom].SetPortal(portUsed);
                        portalRoom++;
                    }
                }
            }
        }

        void RoomClick(ScenePortal portal)
        {
            short index = -1;

            List<ArenaObject> allPortals = GUIManager.m_MyGameManager.m_ArenaManager.GetAllArenaObjects();
            if (allPortals == null)
            {
                return;
            }

            // Stops at the first match.
            for (short i = 0; i < allPortals.Count; ++i)
            {
                if (allPortals[i] == portal)
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0)
            {
                // Both values are indices into the arena object list, not into m_Rooms.
                GUIManager.m_MyGameManager.m_MyPlayer.PortalWasUsed(m_Start, index);
            }
        }
    }
}
