// Stand-in for Unity's materials and shaders (UnityEngine.Material, MaterialPropertyBlock, Shader):
// nothing is drawn. A material keeps the shader and the property values set on it and reads them back;
// a copy made with new Material(other) copies them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

		// Each property name gets its own id, the same for the whole run.
		public static int PropertyToID(string name)
		{
			lock (s_Ids)
			{
				int id;
				if (!s_Ids.TryGetValue(name, out id))
				{
					id = s_Ids.Count + 1;
					s_Ids.Add(name, id);
				}
				return id;
			}
		}

		// No shaders are loaded: gives a placeholder shader with the asked name.
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<int, object> m_Properties;

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;

		// For the engine's blank placeholder assets.
		private Material() : this((Shader)null)
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			m_Properties = new Dictionary<int, object>();
		}

		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			m_Properties = new Dictionary<int, object>(source.m_Properties);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return Get<Vector2>(-Shader.PropertyToID("_MainTex")); }
			set { SetTextureOffset("_MainTex", value); }
		}

		// Only properties set on the material are known: there is no shader to list them.
		public bool HasProperty(string name) { return m_Properties.ContainsKey(Shader.PropertyToID(name)); }

		public void SetColor(string name, Color value) { m_Properties[Shader.PropertyToID(name)] = value; }
		public void SetColor(int nameID, Color value) { m_Properties[nameID] = value; }
		public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID) { return Get<Color>(nameID); }
		public void SetFloat(string name, float value) { m_Properties[Shader.PropertyToID(name)] = value; }
		public void SetFloat(int nameID, float value) { m_Properties[nameID] = value; }
		public float GetFloat(string name) { return Get<float>(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID) { return Get<float>(nameID); }
		public void SetVector(string name, Vector4 value) { m_Properties[Shader.PropertyToID(name)] = value; }
		public void SetVector(int nameID, Vector4 value) { m_Properties[nameID] = value; }
		public void SetMatrix(string name, Matrix4x4 value) { m_Properties[Shader.PropertyToID(name)] = value; }
		public void SetTextureOffset(string name, Vector2 value) { m_Properties[-Shader.PropertyToID(name)] = value; }
		// Kept under the negated id, apart from the texture's own property.
		public void SetTextureOffset(int nameID, Vector2 value) { m_Properties[-nameID] = value; }

		private T Get<T>(int nameID)
		{
			object value;
			return m_Properties.TryGetValue(nameID, out value) && value is T ? (T)value : default(T);
		}
	}

	public sealed class MaterialPropertyBlock
	{
		private readonly Dictionary<int, object> m_Properties = new Dictionary<int, object>();

		public void SetColor(string name, Color value) { m_Properties[Shader.PropertyToID(name)] = value; }
		public void SetColor(int nameID, Color value) { m_Properties[nameID] = value; }
	}
}
