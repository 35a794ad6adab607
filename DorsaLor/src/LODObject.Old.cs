/*
 * Switches a model between high- and low-detail child objects as CameraTracker requests.
 * Everything is hidden in Awake; registering in Start makes the tracker push the current level,
 * which shows one set. This needs CameraTracker.m_Instance to be set before Start.
 */
using UnityEngine;

public class LODObject : MonoBehaviour
{
    public GameObject[] m_LOD_High;

    public GameObject[] m_LOD_Low;

    private void Awake() 
	{
        ShowObject(false);
    }

	// Use this for initialization
	void Start () {
        CameraTracker.m_Instance.SubscribeForLOD(this);	
	}
	
    private void OnDestroy()
    {
        CameraTracker ct = CameraTracker.m_Instance;
        if (ct != null)
        {
            ct.UnsibscribeFromLOD(this);
        }
    }

    public void SetLowQuality(bool low)
    {
        foreach (GameObject o in m_LOD_High)
        {
            o.SetActive(!low);
        }

        foreach (GameObject o in m_LOD_Low)
        {
            o.SetActive(low);
        }
    }

    /// <summary>
    /// Showing activates both sets at once, unlike SetLowQuality.
    /// </summary>
    public void ShowObject(bool show)
    {
        foreach (GameObject o in m_LOD_High)
        {
            o.SetActive(show);
        }
        foreach (GameObject o in m_LOD_Low)
        {
            o.SetActive(show);
        }
    }

}
