/*
 * Keeps the camera orbiting one sphere out of m_Spheres and draws an IMGUI panel over it. Update
 * turns mouse drags into rotations about the sphere centre, lets a released drag coast with
 * decaying inertia, and maps the scroll wheel to a clamped orbit distance. OnGUI switches spheres,
 * picks the active ControlType, toggles the landing flag, rescales the sphere, and rescales every
 * building registered through AddInstantiatedBuilding. Start sets m_Transform and m_ActiveSphere,
 * which OnGUI and Update read.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    /// <summary>
    /// Count is not a tool; OnGUI loops up to it to draw one button per value, so new tools must be
    /// declared before it.
    /// </summary>
    public enum ControlType
    {
        ChangeHeight,
        DrawGrass,
        DrawMountains,
        DrawSand,
        DrawStones,
        DrawDirt,
        AddRoad,

        Count
    }

    public enum PrefabType
    {
        House,
        Tower,
        Wall,
        Tree,
        None
    }

    public Transform[] m_Spheres;
    public GameObject[] m_Prefabs;
    /// <summary>
    /// Assigned in Awake, so the last CameraControl to wake is the one held here.
    /// </summary>
    public static CameraControl m_Instance;
    int m_CurrentSphere;
    Transform m_Transform;
    Transform m_RealCameraTransform;
    public GameObject m_CharToLand;
    public HexHeper m_Helper;

    HexGridSphere m_ActiveSphere;

    void Awake()
    {
        m_Instance = this;
    }

    /// <summary>
    /// Multiplied once in Start by the starting sphere's x scale, e.g. scale 3 turns 2..10 into
    /// 6..18.
    /// </summary>
    Vector2 DistanceRange = new Vector2(2, 10);
    float m_CurrentScale;
    public float m_Distance = 2f;
    public float m_BuildingsScale = 1f;

    /// <summary>
    /// Every object here has its localScale multiplied when the house scale is applied in OnGUI.
    /// </summary>
    List<GameObject> m_AllBuildings = new List<GameObject>();

    public void AddInstantiatedBuilding(GameObject obj)
    {
        m_AllBuildings.Add(obj);
    }

    public void RemoveInstantiatedBuilding(GameObject obj)
    {
        m_AllBuildings.Remove(obj);
    }

    void Start()
    {
        // m_CurrentScale seeds the sphere scale text field.
        m_Distance *= m_Spheres[m_CurrentSphere].localScale.x;
        m_CurrentScale = m_Spheres[m_CurrentSphere].localScale.x;
        DistanceRange *= m_Spheres[m_CurrentSphere].localScale.x;

        m_Transform = transform;

        // Puts the camera m_Distance along world forward from the sphere centre, then turns it to
        // face the centre.
        m_Transform.localPosition = Vector3.forward * (m_Distance) + m_Spheres[m_CurrentSphere].position;
        m_Transform.LookAt(m_Spheres[m_CurrentSphere].position);

        m_ActiveSphere = m_Spheres[m_CurrentSphere].GetComponent<HexGridSphere>();
    }

    bool m_LandingMode;
    public ControlType m_ControlType;

    void OnGUI()
    {
        if (GUI.Button(new Rect(100, 100, 100, 100), "Save"))
        {
            (m_ActiveSphere as HexGridSphereWithSkirts).SaveToFile();
        }

        float buttonWidth = 150;
        float buttonHeight = 25;

        int newSphere = m_CurrentSphere;
        // The index is clamped, so "<" on sphere 0 leaves newSphere unchanged and nothing moves.
        if (GUI.Button(new Rect(0, Screen.height / 2 - buttonHeight, buttonHeight * 2, buttonHeight * 2), "<"))
        {
            newSphere = Mathf.Max(0, m_CurrentSphere - 1);
        }
        if (GUI.Button(new Rect(Screen.width - buttonHeight * 2, Screen.height / 2 - buttonHeight, buttonHeight * 2, buttonHeight * 2), ">"))
        {
            newSphere = Mathf.Min(m_Spheres.Length - 1, m_CurrentSphere + 1);
        }
        if (newSphere != m_CurrentSphere)
        {
            m_CurrentSphere = newSphere;
            // Placement is reset to the world forward axis, so any orbit rotation made around the
            // previous sphere is dropped.
            m_Transform.localPosition = Vector3.forward * (m_Distance) + m_Spheres[m_CurrentSphere].position;
            m_Transform.LookAt(m_Spheres[m_CurrentSphere].position);

            m_ActiveSphere = m_Spheres[m_CurrentSphere].GetComponent<HexGridSphere>();
        }

        GUI.Label(new Rect(0, 0, buttonWidth, buttonHeight), "Total : " + m_ActiveSphere.m_TotalCells);

        for (int i = 0; i < (int)ControlType.Count; ++i)
        {
            GUI.enabled = m_ControlType != (ControlType)i;

            if (GUI.Button(new Rect(Screen.width - buttonWidth, buttonHeight * i, buttonWidth, buttonHeight), ((ControlType)i).ToString()))
            {
                m_ControlType = (ControlType)i;
            }
        }

        GUI.enabled = true;

        if (!m_LandingMode)
        {
            if (GUI.Button(new Rect(Screen.width - buttonWidth, Screen.height - buttonHeight, buttonWidth, buttonHeight), "Land"))
            {
                m_LandingMode = true;
            }
        }
        else
        {
            if (GUI.Button(new Rect(Screen.width - buttonWidth, Screen.height - buttonHeight, buttonWidth, buttonHeight), "Cancel"))
            {
                m_LandingMode = false;
            }
        }


        GUI.Label(new Rect(0, Screen.height - buttonHeight * 4, buttonWidth, buttonHeight), "Radius = " + m_Spheres[m_CurrentSphere].localScale.x);
        // Shown cell size is m_Sphere_r * 2 * scale, e.g. 0.05 * 2 * 3 = 0.3.
        GUI.Label(new Rect(0, Screen.height - buttonHeight * 3, buttonWidth, buttonHeight), "CellSize = " + m_ActiveSphere.m_Sphere_r * 2 * m_Spheres[m_CurrentSphere].localScale.x);

        {
            string currentScale = GUI.TextField(new Rect(buttonWidth, Screen.height - buttonHeight * 4, buttonWidth, buttonHeight), m_CurrentScale.ToString());
            // Runs every frame; on unparsable text float.TryParse writes 0, so the field then
            // shows 0.
            float.TryParse(currentScale, out m_CurrentScale);

            if (GUI.Button(new Rect(buttonWidth, Screen.height - buttonHeight * 3, buttonWidth, buttonHeight), "Apply"))
            {
                m_Spheres[m_CurrentSphere].localScale = Vector3.one * m_CurrentScale;
            }
        }

        {            
            GUI.Label(new Rect(0, Screen.height - buttonHeight * 2, buttonWidth, buttonHeight), "House Scale: " + m_BuildingsScale);
            // Kept as a string field so text that does not parse yet survives between frames.
            m_CurrentBuildingsScale = GUI.TextField(new Rect(buttonWidth, Screen.height - buttonHeight * 2, buttonWidth, buttonHeight), m_CurrentBuildingsScale);

            float currentScale;
            bool parsed = float.TryParse(m_CurrentBuildingsScale, out currentScale);

            if (parsed && GUI.Button(new Rect(buttonWidth, Screen.height - buttonHeight * 1, buttonWidth, buttonHeight), "Apply"))
            {
                if (currentScale >= 0.1f)
                {
                    // Scales by the ratio to the previous value, e.g. 1 to 2.5 gives mult 2.5,
                    // then 2.5 to 0.5 gives 0.2. The 0.1 minimum keeps the divisor above zero.
                    float mult = currentScale / m_BuildingsScale;
                    m_BuildingsScale = currentScale;
                    foreach (var obj in m_AllBuildings)
                    {
                        obj.transform.localScale *= mult;
                    }
                }
            }
        }
    }

    string m_CurrentBuildingsScale = "1";

    Vector3 m_CameraInertia = Vector3.zero;

    /// <summary>
    /// The raw pixel deltas are stored before conversion, so Update can replay them through the
    /// same path. Each pixel turns 100 / Screen.width degrees: 10 px on a 1000 px screen is 1
    /// degree.
    /// </summary>
    void RotateCamera(float dx, float dy, float dz)
    {
        m_CameraInertia = new Vector3(dx, dy, dz);

        dx *= -100f / Screen.width;
        dy *= 100f / Screen.width;
        dz *= 100f / Screen.width;

        if (Input.GetKey(KeyCode.LeftShift))
        {
            // With Shift the drag rolls around the view axis, with horizontal movement as the roll
            // and vertical movement ignored.
            dz += dx;

            m_Transform.RotateAround(m_Spheres[m_CurrentSphere].position, m_Transform.forward, dz);
        }
        else
        {
            m_Transform.RotateAround(m_Spheres[m_CurrentSphere].position, m_Transform.right, -dy);
            m_Transform.RotateAround(m_Spheres[m_CurrentSphere].position, m_Transform.up, -dx);
        }
    }

    void MoveDistance(float delta)
    {
        float oldDistance = m_Distance;
        // The wheel passes -10 * wheel, so a 0.1 notch becomes -1 and the distance drops by 3. The
        // camera then translates by the clamped change only, along its local back axis. For
        // example, distance 4 with delta 0.5 becomes 5.5 and moves 1.5 away.
        m_Distance += delta * 3;
        m_Distance = Mathf.Clamp(m_Distance, DistanceRange.x, DistanceRange.y);

        m_Transform.Translate(Vector3.forward * (-(m_Distance - oldDistance)));
    }

    bool m_TouchStarted;
    Vector3 m_LastTouchPosition;
    float m_StartTouchTime;

    Vector3 m_TotalDeltaMove;

    void Update()
    {
        // Either mouse button counts as a drag. On its first frame only the start position is
        // recorded, with no rotation.
        bool touchActive = Input.GetMouseButton(0) || Input.GetMouseButton(1);
        
        if (touchActive)
        {
            // Holding a button cancels any coasting left over from the last release.
            m_CameraInertia = Vector3.zero;

            if (!m_TouchStarted)
            {
                m_TouchStarted = true;

                m_LastTouchPosition = Input.mousePosition;
                m_StartTouchTime = Time.realtimeSinceStartup;
                m_TotalDeltaMove = Vector3.zero;
            }
            else
            {
                Vector3 pos = Input.mousePosition;
                Vector3 delta = pos - m_LastTouchPosition;

                m_TotalDeltaMove += delta;

                m_LastTouchPosition = pos;

                RotateCamera(delta.x, delta.y, 0);
            }
        }
        else
        {
            m_TouchStarted = false;

            if (m_CameraInertia != Vector3.zero)
            {
                RotateCamera(m_CameraInertia.x, m_CameraInertia.y, m_CameraInertia.z);
                // RotateCamera has just stored these same values back into m_CameraInertia, so
                // this division is what makes it decay. A 10 px delta needs 13 divisions before
                // its squared size falls to 1 or less and coasting stops.
                m_CameraInertia /= 1.2f;

                if (m_CameraInertia.sqrMagnitude <= 1)
                {
                    m_CameraInertia = Vector3.zero;
                }
            }
        }

        float mouseWheel = Input.GetAxis("Mouse ScrollWheel");
        if (mouseWheel != 0f)
        {
            MoveDistance(-10 * mouseWheel);
        }
    }
}
