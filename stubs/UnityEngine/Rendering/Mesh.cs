// Stand-in for Unity's Mesh (UnityEngine.Mesh): keeps the vertex data the game builds (vertices,
// triangles, normals, colors, uv..uv4) and its bounds; nothing is uploaded or drawn. Arrays are copied in
// and out, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private int[] m_Triangles = new int[0];
		private Vector3[] m_Normals = new Vector3[0];
		private Color[] m_Colors = new Color[0];
		/// <summary>
		/// Four channels only: SetUVs above channel 3 throws here, where Unity takes up to 7.
		/// </summary>
		private readonly Vector2[][] m_UVs = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };

		public Bounds bounds { get; set; }

		public int vertexCount
		{
			get { return m_Vertices.Length; }
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			// Unlike Unity, which checks the indices and recalculates the bounds on assigning
			// triangles, this keeps any indices and leaves bounds as they are.
			set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public Vector2[] uv { get { return GetUV(0); } set { SetUV(0, value); } }
		public Vector2[] uv2 { get { return GetUV(1); } set { SetUV(1, value); } }
		public Vector2[] uv3 { get { return GetUV(2); } set { SetUV(2, value); } }
		public Vector2[] uv4 { get { return GetUV(3); } set { SetUV(3, value); } }

		public void SetVertices(List<Vector3> inVertices)
		{
			vertices = inVertices.ToArray();
		}

		public void SetUVs(int channel, List<Vector2> uvs)
		{
			SetUV(channel, uvs.ToArray());
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_Vertices[0];
			Vector3 max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		private Vector2[] GetUV(int channel)
		{
			return (Vector2[])m_UVs[channel].Clone();
		}

		private void SetUV(int channel, Vector2[] value)
		{
			m_UVs[channel] = value != null ? (Vector2[])value.Clone() : new Vector2[0];
		}
	}
}
