/*
 * Draws a heal or damage number as up to five textured quads cut from a digit atlas, and floats it
 * in front of the camera for one second before returning it to the pool. AnimateFromTheScreen
 * places the number in camera space and picks its colour and drift, SetNumber fills the quads, and
 * Update fades the tint and moves the number.
 */
using UnityEngine;

public class GeneratedNumber : VisualAnimation
{
	private const int MaxSymbols = 5;

	private Mesh m_Mesh;

	private Vector3[] m_Vertices;

	/// <summary>
	/// This triangle list is static and shared by all instances: quad k uses vertices 4k to 4k+3 as
	/// triangles (0,1,2) and (2,1,3).
	/// </summary>
	private static int[] m_Indices;

	private Vector2[] m_UVs;

	private Material m_Material;

	private Color m_Color;

	private static Color RedColor = new Color(0.5137255f, 0.2f, 0.08235294f, 0.5f);

	private static Color GreenColor = new Color(0.05882353f, 0.45490196f, 0.0627451f, 0.5f);

	private const int DigitHeight = 81;

	private const int ImageSize = 246;

	private const float DefaultZ = 25f;

	private const float MaxY = 4f;

	private const float AnimationTime = 1f;

	private const float AnimationScaleX = 1f;

	private const float AnimationScaleY = 1f;

	private const float AlphaChangeTime = 0.6f;

	private const float AlphaIncTime = 0.4f;

	/// <summary>
	/// Each entry is a glyph rectangle (xMin, yMin, xMax, yMax) in pixels of a 246-pixel atlas,
	/// divided into 0..1 UVs; SetNumber reads index 0 for the sign and index d+1 for digit d.
	/// </summary>
	private static Vector4[] DigitsUVs = new Vector4[11]
	{
		new Vector4(0f, 0f, 50f, 81f) / ImageSize,
		new Vector4(50f, 0f, 105f, 81f) / ImageSize,
		new Vector4(105f, 0f, 145f, 81f) / ImageSize,
		new Vector4(145f, 0f, 200f, 81f) / ImageSize,
		new Vector4(0f, 81f, 50f, 162f) / ImageSize,
		new Vector4(50f, 81f, 105f, 162f) / ImageSize,
		new Vector4(105f, 81f, 160f, 162f) / ImageSize,
		new Vector4(50f, 81f, 105f, 162f) / ImageSize,
		new Vector4(0f, 162f, 50f, 243f) / ImageSize,
		new Vector4(50f, 162f, 105f, 243f) / ImageSize,
		new Vector4(105f, 162f, 160f, 243f) / ImageSize
	};

	private float m_Time;

	private Vector3 m_Direction;

	private Vector3 m_Vertical;

	private Vector3 m_InitPoint;

	private static int[] m_Indexes = new int[MaxSymbols];

	protected override void Awake()
	{
		base.Awake();
		InitEverything();
	}

	public void InitEverything()
	{
		m_Mesh = GetComponent<MeshFilter>().mesh;
		m_Vertices = new Vector3[20];
		m_UVs = new Vector2[20];
		if (m_Indices == null)
		{
			m_Indices = new int[30];
			for (int i = 0; i < MaxSymbols; i++)
			{
				int firstVertex = i * 4;
				int firstIndex = i * 6;
				m_Indices[firstIndex] = firstVertex;
				m_Indices[firstIndex + 1] = firstVertex + 1;
				m_Indices[firstIndex + 2] = firstVertex + 2;
				m_Indices[firstIndex + 3] = firstVertex + 2;
				m_Indices[firstIndex + 4] = firstVertex + 1;
				m_Indices[firstIndex + 5] = firstVertex + 3;
			}
			for (int j = 0; j < 20; j++)
			{
				m_Vertices[j].z = 0f;
			}
		}
		m_Mesh.vertices = m_Vertices;
		m_Mesh.uv = m_UVs;
		m_Mesh.triangles = m_Indices;
		m_Material = GetComponent<MeshRenderer>().material;
	}

	private void Update()
	{
		m_Time += UnnyNet.m_LastDeltaTime / 1f;
		if (m_Time >= 1f)
		{
			PrefabsBuffer.LetPrefabGo(base.gameObject);
			return;
		}
		// Alpha is 0.25 at 0.1 s, capped at 0.5 from 0.2 s to 0.8 s, and back to 0.25 at 0.9 s.
		if (m_Time > AlphaChangeTime)
		{
			m_Color.a = Mathf.Clamp((1f - m_Time) / 0.39999998f, 0f, 0.5f);
		}
		else if (m_Time < AlphaIncTime)
		{
			m_Color.a = Mathf.Clamp(m_Time / AlphaIncTime, 0f, 0.5f);
		}
		else
		{
			m_Color.a = 0.5f;
		}
		m_Material.SetColor(PrefabManager.TintColor, m_Color);
		float sinScaleFromTime = SunnyFunctions.GetSinScaleFromTime(m_Time);
		m_Transform.localPosition = m_InitPoint + m_Direction * (m_Time * 1f) + m_Vertical * (sinScaleFromTime * 1f);
	}

	public void AnimateFromTheScreen(Vector2 screenPos, bool heal)
	{
		// Damage numbers drift right unless they start in the rightmost tenth of the screen, and
		// heal numbers do not drift; near the top of the screen the number bobs downward instead.
		if (heal)
		{
			m_Direction = Vector3.zero;
		}
		else if (screenPos.x > 0.9f)
		{
			m_Direction = -Vector3.right;
		}
		else
		{
			m_Direction = Vector3.right;
		}
		if (screenPos.y > 0.9f)
		{
			m_Vertical = -Vector3.up;
		}
		else
		{
			m_Vertical = Vector3.up;
		}
		m_Time = 0f;
		m_Transform.parent = CameraTracker.m_CameraTrm;
		// Maps screenPos in 0..1 to camera space at depth 25 with a half-height of 4. At 1920×1080
		// halfWidth is about 7.11, so x=1 gives 7.11 and y=1 gives 4.
		float halfWidth = (float)Screen.width * MaxY / (float)Screen.height;
		m_Transform.localPosition = (m_InitPoint = new Vector3((screenPos.x - 0.5f) * halfWidth * 2f, (screenPos.y - 0.5f) * MaxY * 2f, DefaultZ));
		m_Transform.localRotation = Quaternion.identity;
		m_Transform.localScale = Vector3.one;
		m_Color = (heal ? GreenColor : RedColor);
		m_Material.SetColor(PrefabManager.TintColor, m_Color);
	}

	public void SetNumber(int number, bool positive)
	{
		int symbolCount = 0;
		// Digits are stored least significant first as digit+1, so 307 gives 8, 1, 4, followed by
		// 0 for the sign when positive. Zero or a negative number stores no digits, and anything
		// past five symbols is dropped.
		while (number > 0 && symbolCount < MaxSymbols)
		{
			int digit = number % 10;
			m_Indexes[symbolCount++] = digit + 1;
			number /= 10;
		}
		if (positive && symbolCount < MaxSymbols)
		{
			m_Indexes[symbolCount++] = 0;
		}
		float penX = 0f;
		// Walking from the last stored symbol lays out the sign first and the units digit last;
		// penX advances by each glyph's UV width.
		for (int slot = symbolCount - 1; slot >= 0; slot--)
		{
			int vertex = slot * 4;
			Vector4 uvRect = DigitsUVs[m_Indexes[slot]];
			m_UVs[vertex] = new Vector2(uvRect.x, 1f - uvRect.y);
			m_UVs[vertex + 1] = new Vector2(uvRect.x, 1f - uvRect.w);
			m_UVs[vertex + 2] = new Vector2(uvRect.z, 1f - uvRect.y);
			m_UVs[vertex + 3] = new Vector2(uvRect.z, 1f - uvRect.w);
			for (int i = 0; i < 4; i++)
			{
				// Each quad's size equals its glyph's UV size, with x running from penX to penX
				// plus the width and y running from 0 down to minus the height.
				m_Vertices[vertex].x = m_UVs[vertex].x + penX - uvRect.x;
				m_Vertices[vertex].y = m_UVs[vertex].y + uvRect.y - 1f;
				vertex++;
			}
			penX += uvRect.z - uvRect.x;
		}
		// Unused quads get every x set to 0, which collapses them to zero width.
		for (int j = symbolCount; j < MaxSymbols; j++)
		{
			int vertex = j * 4;
			m_Vertices[vertex++].x = 0f;
			m_Vertices[vertex++].x = 0f;
			m_Vertices[vertex++].x = 0f;
			m_Vertices[vertex++].x = 0f;
		}
		m_Mesh.vertices = m_Vertices;
		m_Mesh.uv = m_UVs;
	}
}
