/*
 * Derives a UI scale from the physical screen height in inches and divides the reference
 * resolution of each assigned CanvasScaler by it once on Awake, so taller screens get relatively
 * smaller UI.
 */
using UnityEngine;
using FENNOVO;


/// <summary>
/// Manager is intended to set reference resolution for different aspects.
/// </summary>
public class ScaleManager : MonoBehaviour
{
	public static float m_Scale = 1;

	public static float m_ScaleAdditional = 1;

	public UnityEngine.UI.CanvasScaler[] scalerMax;

	public UnityEngine.UI.CanvasScaler[] scaler;

	public UnityEngine.UI.CanvasScaler[] m_ScaleAdditionally;

	private const float c_MinHeight = 3f;

	private const float c_MaxHeight = 6.5f;

	private const float c_MinScale = 0.8f;

	private void Awake()
	{
		CalcScale();
		ScaleUI();
	}

	private void CalcScale()
	{
		m_Scale = 1;
		var aspecRatio = Screen.height / Screen.dpi;
		// Example: 4.75 inches gives t = 0.5, scale 0.9 and additional 0.95; below 3 inches the
		// scale is 1, and above 6.5 inches it is 0.8.
		m_Scale = aspecRatio < c_MinHeight ? 1 : aspecRatio > c_MaxHeight ? c_MinScale : Mathf.Lerp(1, c_MinScale, (aspecRatio - c_MinHeight) / (c_MaxHeight - c_MinHeight));
		m_ScaleAdditional = (1 + m_Scale)/2;
	}

	private void ScaleUI()
	{	
        for (int i = 0, iLen = scalerMax.Length; i < iLen; ++i)
		{
			scalerMax[i].referenceResolution /= m_Scale;
		}

        for (int i = 0, iLen = scaler.Length; i < iLen; ++i)
		{
			scaler[i].referenceResolution /= m_Scale;
		}

		for (int i = 0; i < m_ScaleAdditionally.Length; i++) {
			m_ScaleAdditionally[i].referenceResolution /= m_ScaleAdditional;
		}
	}

	/// <summary>
	/// Only recomputes the static values; the scalers are not divided again.
	/// </summary>
	public void ScaleChange()
	{
		CalcScale();
	}

}
