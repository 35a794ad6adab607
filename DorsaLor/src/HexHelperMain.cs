/*
 * Places a single hex outline on the grid, reachable through the static m_Instance set in Awake.
 * Start builds a six-corner hexagon mesh and hides the object. ApplyHex then shows it, reshapes it
 * to a hex's corners and colours it green or red. Other overloads report the corner nearest a hit
 * point or reshape the mesh to a neighbour or edge record.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class HexHelperMain : MonoBehaviour
{
    private const int VertsCount = 6;

    private Mesh m_Mesh;

    private Vector3[] m_Verts = new Vector3[VertsCount];


    private Material m_Material;

    private Color goodColor = new Color(0.0f, 0.5f, 0.0f, 0.4f);
    private Color blockedColor = new Color(0.7f, 0.0f, 0.0f, 0.3f);

    public static HexHelperMain m_Instance;
    private void Awake()
    {
        // The last instance to wake becomes m_Instance.
        m_Instance = this;
    }
    // Use this for initialization
    void Start()
    {

        var mf = GetComponent<MeshFilter>();
        // sharedMesh is edited directly, so the mesh asset itself changes rather than a per-object
        // copy.
        m_Mesh = mf.sharedMesh;

        m_Material = GetComponent<MeshRenderer>().sharedMaterial;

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


        // The object stays hidden until the first ApplyHex call. Calls made before Start would
        // find m_Mesh unset.
        gameObject.SetActive(false);
    }

    public void ApplyHex( HexGridSphereWithSkirts hex, HexGridSphereWithSkirts.PointInfoSkirt point, bool good = true)
    {
        gameObject.SetActive(true);
        hex.SaveVerticesForHex(point, m_Verts);
        if (point.m_PointsCount == 5)
        {
            m_Verts[VertsCount - 1] = m_Verts[0];
        }
        m_Mesh.vertices = m_Verts;

        // The colour is written to the shared material, so other renderers using it change as
        // well.
        m_Material.color = good ? goodColor : blockedColor;
    }

    public int ApplyHex(HexGridSphereWithSkirts hex, HexGridSphereWithSkirts.PointInfoSkirt point, Vector3 hitPoint)
    {
        ApplyHex(hex, point);

        Vector3 vert;
        // Only the index is returned, and the nearest corner's position is discarded.
        int closest = hex.GetClosestVerticeIndex(point, hitPoint, out vert);

        return closest;
    }


    public void ApplyHex(HexGridSphereWithSkirts hex, HexGridSphereWithSkirts.HexNeighbours nei )
    {
        // Unlike the point overloads, these neither activate the object, recolour it nor apply the
        // pentagon adjustment.
        hex.SaveVerticesForHex(nei, m_Verts);
        m_Mesh.vertices = m_Verts;
    }
    public void ApplyHex(HexGridSphereWithSkirts hex, HexGridSphereWithSkirts.EdgeNeighbours edge )
    {
        hex.SaveVerticesForHex(edge, m_Verts);
        m_Mesh.vertices = m_Verts;
    }
}
