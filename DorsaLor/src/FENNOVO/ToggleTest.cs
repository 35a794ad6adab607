/*
 * Drives a ToggleGroupTest from five buttons and from OnEnable, logging each action and printing
 * all toggle states after every change. Buttons 1 to 3 turn on toggles 0 to 2, button 4 turns all
 * off and button 5 all on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
public class ToggleTest : MonoBehaviour
{
	#region Fields
	public ToggleGroupTest m_TestGroup;
	public Button m_Button1;
	public Button m_Button2;
	public Button m_Button3;
	public Button m_Button4;
	public Button m_Button5;
	#endregion
	#region Methods
	void Awake()
	{
		m_Button1.onClick.AddListener (Click1);
		m_Button2.onClick.AddListener (Click2);
		m_Button3.onClick.AddListener (Click3);
		m_Button4.onClick.AddListener (Click4);
		m_Button5.onClick.AddListener (Click5);
		Debug.LogError ("Test = Awake");
	}

	void OnEnable()
	{
		Debug.LogError ("Test = OnEnable");
		// Random.Range with ints excludes the maximum, so i is 0, 1 or 2 and the group needs at
		// least three toggles.
		int i = Random.Range (0, 3);
		m_TestGroup.Switch (i, true);
		m_TestGroup.Print ();
	}

	void Click1()
	{
		Debug.LogError ("Click =1");
		m_TestGroup.Switch(0, true);
		m_TestGroup.Print ();
	}

	void Click2()
	{
		Debug.LogError ("Click =2");
		m_TestGroup.Switch(1, true);
		m_TestGroup.Print ();
	}

	void Click3()
	{
		Debug.LogError ("Click =3");
		m_TestGroup.Switch(2, true);
		m_TestGroup.Print ();
	}

	void Click4()
	{
		Debug.LogError ("All off");
		m_TestGroup.SwitchAll(false);
		m_TestGroup.Print ();
	}

	void Click5()
	{
		Debug.LogError ("All off");
		m_TestGroup.SwitchAll(true);
		m_TestGroup.Print ();
	}

	/// <summary>
	/// Takes BaseEventData, the shape an EventTrigger entry can call; it only logs.
	/// </summary>
	public void OnClick(BaseEventData data)
	{
		Debug.LogError (">>> Toggle clicked");
	}
	#endregion
}
}
