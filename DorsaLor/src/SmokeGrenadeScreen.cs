/*
 * Places a light spot in a full-screen smoke image over a tracked smoke transform. Each frame it
 * converts the transform's screen position and apparent size into a shader vector.
 */
using UnityEngine;

public class SmokeGrenadeScreen : MonoBehaviour
{
    public UnityEngine.UI.Image m_Shadow;
    public RectTransform m_RTransform;

    private const string m_Prm = "_LightSpot";

    private Transform m_SmokeTrs;

    private Vector3 tmpPos;

    public SmokeGrenadeScreen() : base()
    {
    }

    public void SetTransform(Transform smokeTrs)
    {
        m_SmokeTrs = smokeTrs;
    }

    /// <summary>
    /// Does nothing until SetTransform supplies a transform.
    /// </summary>
    public void Update()
    {
        if(m_SmokeTrs == null)
            return;
        tmpPos = CameraTracker.m_Camera.WorldToScreenPoint(m_SmokeTrs.position);

        Vector4 v4 = new Vector4();
        // x and y are the screen position normalized to 0..1.
        v4.x = tmpPos.x / Screen.width;
        v4.y = tmpPos.y / Screen.height;
        // z is half the screen distance between the centre and a point offset along the camera's
        // up by the smoke's y scale, divided by the screen height, so it serves as a radius in
        // screen heights.
        v4.z = (tmpPos - CameraTracker.m_Camera.WorldToScreenPoint(m_SmokeTrs.position + (CameraTracker.m_CameraTrm.up.normalized * m_SmokeTrs.localScale.y))).magnitude / Screen.height / 2f;
        // w is 10% beyond z, so z = 0.2 gives w = 0.22.
        v4.w = v4.z + (v4.z / 10f);


        m_Shadow.material.SetVector(m_Prm, v4);
    }
}
