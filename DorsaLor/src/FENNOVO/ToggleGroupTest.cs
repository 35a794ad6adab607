/*
 * Wraps an array of toggles for manual testing: Awake subscribes a logger to each toggle's value
 * change, Switch and SwitchAll set isOn, which fires that logger when the value actually changes,
 * and Print logs every state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
public class ToggleGroupTest : MonoBehaviour
{
	#region Fields
	public Toggle[] m_Tgls;
	#endregion
	#region Methods
	void Awake()
	{
		Debug.LogError ("ToggleGroupTest = Awake");
		for (int i = 0; i < m_Tgls.Length; i++) {
			m_Tgls[i].onValueChanged.AddListener (Value);
		}
	}

	void OnEnable()
	{
		Debug.LogError ("ToggleGroupTest = OnEnable");
	}

	void Start()
	{
		Debug.LogError ("ToggleGroupTest = Start");
	}

	void Value(bool ison)
	{
		Debug.LogWarning ("ison " + ison);
	}

	public void Switch(int i, bool on)
	{
		m_Tgls[i].isOn = on;
	}

	public void SwitchAll(bool on)
	{
		for (int i = 0; i < m_Tgls.Length; i++) {
			m_Tgls [i].isOn = on;
		}
	}

	public void Print()
	{
		for (int i = 0; i < m_Tgls.Length; i++) {
			Debug.Log ("t["+i+"]="+m_Tgls [i].isOn);
		}
	}
	#endregion
}
}
