/*
 * Shows one highlighted hex cell as a small mesh that is reshaped to a hex's corners and tinted by
 * whether placement is allowed. The mesh is built lazily on the first ApplyHex call, and colour is
 * set separately through SetColor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class HexHelperCell : MonoBehaviour
{
    private const int VertsCount = 6;

    private Mesh m_Mesh;

    private Vector3[] m_Verts = new Vector3[VertsCount];


    private Material m_Material;

    private Color goodColor = new Color(0.9f, 0.9f, 0.9f, 0.2f);
    private Color blockedColor = new Color(0.7f, 0.0f, 0.0f, 0.3f);

    private bool init;
    /// <summary>
    /// Runs once and builds a six-corner unit hexagon in the XZ plane, starting at -30 degrees and
    /// stepping by 60 degrees. Corner 0 is therefore at (-0.5, 0, 0.866).
    /// </summary>
    void Init()
    {
        if( init )
        {
            return;
        }

        init = true;

        var mf = GetComponent<MeshFilter>();
        m_Mesh = mf.mesh;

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
        // Four triangles cover the six corners. When corner 5 equals corner 0, the last triangle
        // collapses to zero area.
        indices[c++] = 1; indices[c++] = 2; indices[c++] = 3;
        indices[c++] = 1; indices[c++] = 3; indices[c++] = 0;
        indices[c++] = 3; indices[c++] = 4; indices[c++] = 0;
        indices[c++] = 4; indices[c++] = 5; indices[c++] = 0;

        m_Mesh.triangles = indices;
        m_Mesh.vertices = m_Verts;
        m_Mesh.uv = uvs;
    }

    public void ApplyHex( HexGridSphereWithSkirts hex, HexGridSphereWithSkirts.PointInfoSkirt point, bool good = true)
    {
        Init();
        hex.SaveVerticesForHex(point, m_Verts);
        // Five-point hexes repeat the first corner in the sixth slot, so the last triangle
        // vanishes and a pentagon is drawn.
        if (point.m_PointsCount == 5)
        {
            m_Verts[VertsCount - 1] = m_Verts[0];
        }
        m_Mesh.vertices = m_Verts;
    }

    public void SetColor(bool good)
    {
        // This changes the shared material, so every renderer using that material changes colour
        // too.
        m_Material.color = good ? goodColor : blockedColor;
    }
}
