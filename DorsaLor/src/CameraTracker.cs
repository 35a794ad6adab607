/*
 * Watches the camera every frame and turns its movement into game-wide signals. The distance from
 * the planet surface picks a distance band. The band switches registered LOD objects between
 * detail sets and is passed to registered distance objects, and the same distance drives
 * RenderSettings fog. LateUpdate is the only driver: it reads the physics mode from GameManager
 * and, outside sphere physics, pins the band to WalkingDistance without touching fog. Subscribers
 * get the current state at registration, then only on changes, and zoom and accumulated sideways
 * movement are broadcast through the two events.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraTracker : MonoBehaviour 
{
  private Transform m_Transform;
  private Vector3 m_LastPosition;
  /// <summary>
  /// Amount of per-frame rotation that must build up in m_CurrentRotationValue before
  /// m_RotationWasChanged fires once and the sum resets to zero.
  /// </summary>
  private const float RotationThreshold = 50.0f;
  private float m_CurrentRotationValue;

  /// <summary>
  /// Static handles set in Awake so other components can reach the tracker and camera from their
  /// own Start, which Unity runs after Awake for scene objects.
  /// </summary>
  public static CameraTracker m_Instance;
  public static Camera   m_Camera;
  public static Transform m_CameraTrm;

  private List<LODObject> m_LODObjects = new List<LODObject>();
  /// <summary>
  /// Starts true, so an LOD object registered before any band change is given its low-detail set.
  /// </summary>
  private bool m_LowQuality = true;
  /// <summary>
  /// Starts at NormalPlanet; ChangeDistanceType acts only on a different value, so a first request
  /// for NormalPlanet notifies no one.
  /// </summary>
  private DistanceObject.DistanceType m_DistanceType = DistanceObject.DistanceType.NormalPlanet;
  private List<DistanceObject> m_DistanceSubscribers = new List<DistanceObject>();

  private static readonly Vector3[] fogStartFromDistance = new Vector3[]
  {
    new Vector3(85.0f,  70 , 20.0f),   // Distance, fogStartDistance, fogEndDistance offset
    new Vector3(99.0f,  80 , 20.0f),
    new Vector3(124.0f, 100, 20.0f),    
    new Vector3(206,    190, 20.0f),
    new Vector3(300,    270, 40.0f),
    new Vector3(500,    460, 40.0f),
    new Vector3(3000f,   2960, 40.0f)
  };

  public delegate void EventZoomWasChanged(float newDistance);
  public event EventZoomWasChanged m_ZoomWasChanged;

  public delegate void EventRotationWasChanged();
  public event EventRotationWasChanged m_RotationWasChanged;

	void Awake () 
	{
        m_Instance = this;
        m_Camera = GetComponent<Camera>();
        m_CameraTrm	= transform;
	}
	
	void Start () 
	{
        m_Transform = transform;
        m_LastPosition = m_Transform.position;
	}

	public  void SubscribeForLOD(LODObject o)
    {
        // Pushes the current detail level at once so the new object matches the others without
        // waiting for the next change.
        m_LODObjects.Add(o);
        o.SetLowQuality(m_LowQuality);        
    }

    public void UnsibscribeFromLOD(LODObject o)
    {
        m_LODObjects.Remove(o);
    }

    public void SetLODLowQuality(bool low)
    {
        if (m_LowQuality != low)
        {
            m_LowQuality = low;
            foreach ( LODObject o in m_LODObjects )
            {
                o.SetLowQuality(m_LowQuality);
            }
        }
    }

    public void SubscribeForDeactivationWhenFar(DistanceObject o)
    {
        m_DistanceSubscribers.Add(o);
        o.DistanceWaschChangedTo(m_DistanceType);
    }

    public void UnsubscribeForDeactivationWhenFar(DistanceObject o)
    {
        m_DistanceSubscribers.Remove(o);
    }

    void ChangeDistanceType(DistanceObject.DistanceType newState)
    {
        if (newState != m_DistanceType)
        {
            m_DistanceType = newState;

            // Any band whose integer value is above zero selects the low-detail sets.
            SetLODLowQuality(((int)m_DistanceType > 0) );

            // Walks backwards so RemoveAt does not shift entries not yet visited; destroyed Unity
            // objects compare equal to null and are dropped here.
            for(int i = m_DistanceSubscribers.Count-1; i >= 0; i--)
            {
                if (m_DistanceSubscribers[i]  == null)
                {
                    m_DistanceSubscribers.RemoveAt(i);
                }
                else
                {
                    m_DistanceSubscribers[i].DistanceWaschChangedTo(m_DistanceType);
                }
            }            
        }
    }

    void UpdateZoomForObjects(float distance)
    {
        DistanceObject.DistanceType newDistType;
        // Upper bounds are exclusive: 94.9 gives WalkingDistance, 95 ClosePlanet, 150 NormalPlanet
        // and 550 or more FarPlanet.
        if (distance < 95)
        {
            newDistType = DistanceObject.DistanceType.WalkingDistance;
        }
        else if (distance < 150)
        {
            newDistType = DistanceObject.DistanceType.ClosePlanet;
        }
        else if (distance < 550)
        {
            newDistType = DistanceObject.DistanceType.NormalPlanet;
        }
        else
        {
            newDistType = DistanceObject.DistanceType.FarPlanet;
        }
        ChangeDistanceType(newDistType);        
        
        if (m_ZoomWasChanged != null)
        {
            m_ZoomWasChanged(distance);
        }
    }

    
    void ChangeFogForDistance(float distance)
    {
        int fromIndex = -1;
        for (int i=0; i < fogStartFromDistance.Length-1; i++)
        {
            if (distance >= fogStartFromDistance[i].x && distance <= fogStartFromDistance[i+1].x)
            {
                fromIndex = i;
                break;
            }
        }

        // No segment matched: a distance above the first row's x lies past the last row (start
        // 2960, end 3000), otherwise it is below 85 and the first row applies (start 70, end 90).
        if (fromIndex == -1)
        {
            if (distance > fogStartFromDistance[0].x)
            {
                RenderSettings.fogStartDistance = fogStartFromDistance[fogStartFromDistance.Length-1].y;
                RenderSettings.fogEndDistance = RenderSettings.fogStartDistance + fogStartFromDistance[fogStartFromDistance.Length-1].z;            
            }
            else
            {
                RenderSettings.fogStartDistance = fogStartFromDistance[0].y;
                RenderSettings.fogEndDistance = RenderSettings.fogStartDistance + fogStartFromDistance[0].z;            
            }
        }
        else
        {
            // At distance 100 the 99–124 segment is picked: slope (100−80)/(124−99) = 0.8, start
            // 0.8×1+80 = 80.8; the offset slope is 0, so the end is 80.8+20 = 100.8.
            float angleFog = (fogStartFromDistance[fromIndex + 1].y - fogStartFromDistance[fromIndex].y) / (fogStartFromDistance[fromIndex + 1].x - fogStartFromDistance[fromIndex].x);
            float angleFarFog = (fogStartFromDistance[fromIndex + 1].z - fogStartFromDistance[fromIndex].z) / (fogStartFromDistance[fromIndex + 1].x - fogStartFromDistance[fromIndex].x);
            RenderSettings.fogStartDistance = angleFog * (distance - fogStartFromDistance[fromIndex].x) + fogStartFromDistance[fromIndex].y;
            RenderSettings.fogEndDistance = RenderSettings.fogStartDistance + angleFarFog * (distance - fogStartFromDistance[fromIndex].x) + fogStartFromDistance[fromIndex].z;
        }
    }

    public void NewMapWasLoaded(GameManager manager)
    {
        if (manager.m_PhysicsManager.IsSpherePhysics())
        {
            ChangeDistanceType(DistanceObject.DistanceType.NormalPlanet);
        }
        else
        {
            ChangeDistanceType(DistanceObject.DistanceType.WalkingDistance);
        }
    }


    void LateUpdate () 
    {
        GameManager manager = GameManager.GetGameManager();

        // Nothing is tracked while a GUI3DWorld scene is loaded; m_LastPosition stays put, so the
        // first frame afterwards sees the whole movement at once.
        if (manager == null || manager.m_PhysicsManager == null || GUI3DWorld.IsAnySceneLoaded())
        {
            return;
        }

        // Without sphere physics the band is forced every frame; ChangeDistanceType ignores
        // repeats, so this costs little.
        if (!manager.m_PhysicsManager.IsSpherePhysics())
        {
            ChangeDistanceType(DistanceObject.DistanceType.WalkingDistance);            
            return;
        }

        // Squared displacement since the last accepted position; below 0.1 the move is ignored but
        // not lost, since m_LastPosition is not updated.
        Vector3 offset = m_Transform.position - m_LastPosition;
        float dist = offset.sqrMagnitude;
        // Radius 100 and a camera 200 from the origin give 200 + 26 − 100 = 126, which is
        // ClosePlanet.
        float zoomDist = m_Transform.position.magnitude + (26.0f - manager.m_PhysicsManager.m_PlanetRadius);
        if (dist > 0.1f)
        {
            // Change in distance from the origin, not squared despite the name; only a change of
            // at least 0.1 re-sends the band and the zoom event.
            float fDiffZoomSqr = Mathf.Abs(m_Transform.position.magnitude - m_LastPosition.magnitude);
            if (fDiffZoomSqr >= 0.1f)
            {                                
                UpdateZoomForObjects(zoomDist);
            }
            
            // The radial change is subtracted from the squared displacement, and the remainder
            // counts toward rotation until the sum reaches 50.
            float fDiffRotationSqr = dist - fDiffZoomSqr;
            if (fDiffRotationSqr >= 0.1f)
            {
                m_CurrentRotationValue += fDiffRotationSqr;
                if (m_CurrentRotationValue >= RotationThreshold)
                {
                    if (m_RotationWasChanged != null)
                    {
                        m_RotationWasChanged();
                    }
                    m_CurrentRotationValue = 0.0f;
                }
            }

            m_LastPosition = m_Transform.position;
        }

        ChangeFogForDistance(zoomDist);
    }        
}
