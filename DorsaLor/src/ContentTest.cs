/*
 * Draws two immediate-mode buttons that set the content RectTransform's lower-left or upper-right
 * offsets to inspector values.
 */
using UnityEngine;

public class ContentTest : MonoBehaviour
{
	public Vector2 m_Min;
	public Vector2 m_Max;
	public RectTransform m_Content;

	private void OnGUI()
	{
		if (GUI.Button(new Rect(0,0,100,100), "Min"))
		{			
			m_Content.offsetMin = m_Min;
		}
		if (GUI.Button (new Rect (0, 100, 100, 100), "Max")) {
			m_Content.offsetMax = m_Max;
		}
	}
}
