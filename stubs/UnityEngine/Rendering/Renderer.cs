// Stand-in for Unity's renderers (UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer,
// Rendering.ShadowCastingMode) and MeshFilter: nothing is drawn. Values set are kept. A renderer without
// a material gets a blank one; `material` gives the renderer its own copy of the shared one on first
// use, as in Unity.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off,
		On
	}
}

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material m_Material;
		private bool m_OwnMaterial;

		public bool enabled { get; set; } = true;
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial
		{
			get
			{
				if (m_Material == null)
					m_Material = new Material((Shader)null);
				return m_Material;
			}
			set
			{
				m_Material = value;
				m_OwnMaterial = false;
			}
		}

		public Material material
		{
			get
			{
				if (!m_OwnMaterial || m_Material == null)
				{
					m_Material = m_Material != null ? new Material(m_Material) : new Material((Shader)null);
					m_OwnMaterial = true;
				}
				return m_Material;
			}
			set
			{
				m_Material = value;
				m_OwnMaterial = true;
			}
		}

		// Nothing is drawn, so the bounds are a point at the object's position.
		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public class LineRenderer : Renderer
	{
		private readonly List<Vector3> m_Positions = new List<Vector3>();

		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		public int positionCount
		{
			get { return m_Positions.Count; }
			set
			{
				while (m_Positions.Count < value)
					m_Positions.Add(Vector3.zero);
				if (m_Positions.Count > value)
					m_Positions.RemoveRange(value, m_Positions.Count - value);
			}
		}

		public void SetPosition(int index, Vector3 position)
		{
			m_Positions[index] = position;
		}

		// Sets the first positions.Length points, as many as positionCount allows.
		public void SetPositions(Vector3[] positions)
		{
			for (int i = 0; i < positions.Length && i < m_Positions.Count; i++)
				m_Positions[i] = positions[i];
		}
	}

	public class MeshFilter : Component
	{
		private Mesh m_Mesh;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		// The filter's mesh, made empty on first use when it has none (no per-filter copy is made).
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
					m_Mesh = new Mesh();
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}
	}
}
