/*
 * Draws a hex outline like the other hex helpers, plus a child marker named Sphere that can show
 * the hex corner nearest a hit point. Start builds the hexagon mesh and finds that child. The
 * plain ApplyHex hides the marker, while the hit-point overload moves and shows it and returns the
 * corner's index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class HexHeper : MonoBehaviour
{
    private const int VertsCount = 6;

    private Mesh m_Mesh;

    private Vector3[] m_Verts = new Vector3[VertsCount];

    private Transform m_SphereTransform;

    public static HexHeper m_Instance;
    private void Awake()
    {
        m_Instance = this;
    }
    // Use this for initialization
    void Start()
    {

        var mf = GetComponent<MeshFilter>();
        // sharedMesh is edited, so the mesh asset itself changes.
        m_Mesh = mf.sharedMesh;

        float angle = (float)(2 * Math.PI / (float)(VertsCount));
        float startAng = -angle / 2;
        Vector2[] uvs = new Vector2[VertsCount];
        int[] indices = new int[VertsCount * 2];
        for (int i = 0; i < VertsCount; i++)
        {
            float cos = (float)Math.Cos(startAng);
            float sin = (float)Math.Sin(startAng);
            m_Verts[i] = new Vector3(sin, 0, cos);
            uvs[i] = new Vector2(0.5f + sin*0.45f, 0.5f + cos*0.5f);
            startAng += angle;
        }

        int c = 0;
        indices[c++] = 1; indices[c++] = 2; indices[c++] = 3;
        indices[c++] = 1; indices[c++] = 3; indices[c++] = 0;
        indices[c++] = 3; indices[c++] = 4; indices[c++] = 0;
        indices[c++] = 4; indices[c++] = 5; indices[c++] = 0;

        m_Mesh.triangles = indices;
        m_Mesh.vertices = m_Verts;
        m_Mesh.uv = uvs;

        // The marker is found by child name. Without a child named Sphere, the point ApplyHex
        // overloads would fail.
        m_SphereTransform = transform.Find("Sphere");
    }

    public void ApplyHex( HexGridSphereWithSkirts hex, HexGridSphereWithSkirts.PointInfoSkirt point)
    {
        hex.SaveVerticesForHex(point, m_Verts);
        if (point.m_PointsCount == 5)
        {
            m_Verts[VertsCount - 1] = m_Verts[0];
        }
        m_Mesh.vertices = m_Verts;

        // Every shape-only update hides the marker, so no earlier corner stays shown.
        m_SphereTransform.gameObject.SetActive(false);
    }

    public int ApplyHex(HexGridSphereWithSkirts hex, HexGridSphereWithSkirts.PointInfoSkirt point, Vector3 hitPoint)
    {
        ApplyHex(hex, point);

        Vector3 vert;
        int closest = hex.GetClosestVerticeIndex(point, hitPoint, out vert);
        // The corner position is applied as the marker's local position, relative to this object.
        m_SphereTransform.localPosition = vert;

        m_SphereTransform.gameObject.SetActive(true);


        return closest;
    }


    public void ApplyHex(HexGridSphereWithSkirts hex, HexGridSphereWithSkirts.HexNeighbours nei )
    {
        // These overloads leave the marker in whatever state it was.
        hex.SaveVerticesForHex(nei, m_Verts);
        m_Mesh.vertices = m_Verts;
    }
    public void ApplyHex(HexGridSphereWithSkirts hex, HexGridSphereWithSkirts.EdgeNeighbours edge )
    {
        hex.SaveVerticesForHex(edge, m_Verts);
        m_Mesh.vertices = m_Verts;
    }
}
