/*
 * Holds only inspector-editable layout data for an immediate-mode window: a GUISkin, a slice
 * texture, and Rects for corners, edges, headers, task and team blocks, a selection window with
 * numbered buttons, and an info window. No methods here read these values.
 */
using UnityEngine;

namespace FENNOVO
{
public class TestGUIManager : MonoBehaviour
{
	#region Fields
	//Skin
	public GUISkin m_Skin;
	public Texture m_Slice;
	//Corners
	public Rect m_CornerUpLeft = new Rect (0, 0, 39, 39);
	/// <summary>
	/// Every corner defaults to 39x39 at the origin, so only its size is preset.
	/// </summary>
	public Rect m_CornerUpRight = new Rect (0, 0, 39, 39);
	public Rect m_CornerDownLeft = new Rect (0, 0, 39, 39);
	public Rect m_CornerDownRight = new Rect (0, 0, 39, 39);
	//Бока
	public Rect m_StripeUp = new Rect(0,0,0,39);
	/// <summary>
	/// Edge stripes preset only their 39-unit thickness; their length starts at 0.
	/// </summary>
	public Rect m_StripeDown = new Rect (0, 0, 0, 39);
	public Rect m_StripeLeft = new Rect (0, 0, 39, 0);
	public Rect m_StripeRight = new Rect (0, 0, 39, 0);

	public Rect m_StripeCenter = new Rect ();

	//Окно
	public Rect m_WindowRect = new Rect ();

	//Headers
	public Rect m_HeaderRect = new Rect();

	//AplhaRect
	public Rect m_AlphaRect = new Rect ();

	//Блок заданий
	public Rect m_TaskGroupRect = new Rect ();
	//Задание
	public Rect m_TaskRect = new Rect ();
	/// <summary>
	/// Three separate body rects for task entries, numbered 1 to 3.
	/// </summary>
	public Rect m_1TaskBodyRect = new Rect ();
	public Rect m_2TaskBodyRect = new Rect ();
	public Rect m_3TaskBodyRect = new Rect ();

	//Блок команд
	public Rect m_TeamRect = new Rect ();
	/// <summary>
	/// Buttons here and below default to 66x46 at the origin.
	/// </summary>
	public Rect m_LeftButtonRect = new Rect(0,0,66,46);
	public Rect m_RightButtonRect = new Rect(0,0,66,46);

	//Окно выбора команды
	public Rect m_SelectCharWinRect = new Rect ();
	//Header
	public Rect m_HeaderSelCharRect = new Rect ();
	//Группа события
	public Rect m_SelCharButtGroup = new Rect ();
	//КНопка выбора команды
	public Rect m_SelectTeamBtn = new Rect(0,0,66,46);
	//1Кнопка
	public Rect m_1BtnRect = new Rect(0,0,66,46);
	//2Кнопка
	public Rect m_2BtnRect = new Rect(0,0,66,46);
	//3Кнопка
	public Rect m_3BtnRect = new Rect(0,0,66,46);
	//4Кнопка
	public Rect m_4BtnRect = new Rect(0,0,66,46);
	//5Кнопка
	public Rect m_5BtnRect = new Rect(0,0,66,46);
	//6Кнопка
	public Rect m_6BtnRect = new Rect(0,0,66,46);
	//7Кнопка
	public Rect m_7BtnRect = new Rect(0,0,66,46);
	//8Кнопка
	public Rect m_8BtnRect = new Rect(0,0,66,46);
	//9Кнопка
	public Rect m_9BtnRect = new Rect(0,0,66,46);
	//10Кнопка
	public Rect m_10BtnRect = new Rect(0,0,66,46);

	//Окно с инфой
	public Rect m_InfoWinRect = new Rect ();
	//Группа текста актера
	public Rect m_ActionTextGroup = new Rect ();
	/// <summary>
	/// Unlike the other rects this array has no initializer, so its length comes from serialized
	/// data.
	/// </summary>
	public Rect[] m_ActionTextRects;
	//Кнопка О'кей
	public Rect m_OKBtnRect = new Rect(0,0,66,46);

	public bool m_ShowWindows = true;

	public float groupOffset;
	public float innerOffset;
	#endregion
	#region Methods
	#endregion
}
}
