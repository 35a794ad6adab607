/*
 * Debug tool for comparing path finders on the game's AI mesh. A left click picks the start point
 * by raycasting from the camera, and a right click picks the end and runs either A* or jump point
 * search. OnGUI draws the grid nodes and the resulting path as small screen-space squares. The
 * clicks must come in that order, because m_Trigger lets a right click through only after a
 * successful start pick.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIPathFindingTest : MonoBehaviour 
{
    public bool m_Astar;

    public bool m_ShowGrid;

    public bool m_ShowPath;
     
    [RangeAttribute(0.0f, 20.0f)]
    public float m_Time = 0.2f;


    private List<Point> m_Path;

    private Vector3 mPos;

    private Ray startRay;

    private Ray endRay;

    private Vector3 start;

    private Vector3 end;

    private GameObject m_Parent;

    private bool m_Trigger;

    private RaycastHit hit = new RaycastHit();

    private void OnGUI() 
    {
        if (GameManager.GetGameManager() == null || PrefabManager.m_Instance == null)
            return;

        if (m_ShowGrid)
        {
            for (int i = 0; i < GameManager.GetGameManager().m_AIMesh.m_deck.GetLength(0); i++) 
            {
                for (int j = 0; j < GameManager.GetGameManager().m_AIMesh.m_deck.GetLength(1); j++) 
                {
                    Vector2 widthHeight = CameraTracker.m_Camera.WorldToScreenPoint(GameManager.GetGameManager().m_AIMesh.m_deck[i, j].worldPos);

                    // Screen points measure y from the bottom while GUI rects measure it from the
                    // top, hence the flip.
                    Rect textureRect = new Rect(widthHeight.x, Screen.height - widthHeight.y, 3, 3);
                    
                    if (GameManager.GetGameManager().m_AIMesh.m_deck[i, j].adjacency == 0)
                    {

                        GUI.DrawTexture(textureRect, PrefabManager.m_Instance.m_Red, ScaleMode.ScaleToFit);

                    }
                    else
                    {

                        GUI.DrawTexture(textureRect, PrefabManager.m_Instance.m_Blue, ScaleMode.ScaleToFit);
                    }
                }
            }
        }

        // No path is drawn until a search has run and returned a list.
        if (m_Path == null)
            return;

        if (m_ShowPath)
        {
            for (int i = 0; i < m_Path.Count; i++)
            {

                Vector2 widthHeight = CameraTracker.m_Camera.WorldToScreenPoint(m_Path[i].worldPos);

                Rect textureRect = new Rect(widthHeight.x, Screen.height - widthHeight.y, 5, 5);

                GUI.DrawTexture(textureRect, PrefabManager.m_Instance.m_Red, ScaleMode.ScaleToFit);
            }
        }        
    }

    private void Update()
    {

        if (Input.GetMouseButtonDown(0))
        {
            mPos = CameraTracker.m_Camera.ScreenToViewportPoint(Input.mousePosition);
            // The mouse position is converted to viewport coordinates first because the ray is
            // built from a viewport point.
            startRay = CameraTracker.m_Camera.ViewportPointToRay(mPos);

            if (Physics.Raycast(startRay, out hit))
            {
                m_Trigger = true;
                start = hit.point;

                if (GameManager.GetGameManager().m_PhysicsManager.m_PhysicsType == PhysicsManager.PhysicsType.Sphere)
                {
                }
            }
        }

        Debug.DrawRay(startRay.origin, startRay.direction * 1000, Color.green, 0.03f);

        if (Input.GetMouseButtonDown(1) && m_Trigger)
        {
            mPos = CameraTracker.m_Camera.ScreenToViewportPoint(Input.mousePosition);
            endRay = CameraTracker.m_Camera.ViewportPointToRay(mPos);

            if (Physics.Raycast(endRay, out hit))
            {
                // Clearing the trigger means each new path needs a fresh left click. If this
                // raycast misses, the trigger and the old path both stay.
                m_Trigger = false;
                end = hit.point;

                m_Path = null;

                if (m_Astar)
                    m_Path = AStar.FindPath(start, end, GameManager.GetGameManager().m_AIMesh);
                else
                    m_Path = JumpPoints.FindPath(start, end, GameManager.GetGameManager().m_AIMesh);
            }
        }
        Debug.DrawRay(endRay.origin, endRay.direction * 1000, Color.yellow, 0.03f);



    }
}
