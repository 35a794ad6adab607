/*
 * Lets Space toggle a win pose on every character under the Chars child, and starts the main
 * camera's animation when the pose turns on.
 */
using UnityEngine;

public class ShowChars : MonoBehaviour {

	Animator[] m_CharAnimators;
	Animator m_CameraTrm;
	bool m_Active;
	string[] char_names = new string[] {
		"Monk_1_Hi",
		"Mage_1_Hi",
	};
	
	// Use this for initialization
	void Start () {
		var charsRoot = transform.Find("Chars");
		Debug.LogError("Count = " + charsRoot.childCount);

		m_CharAnimators = new Animator[charsRoot.childCount];
		{
			int i = 0;
			foreach(Transform child in charsRoot)
			{
				// Takes the first Animator found in each child's hierarchy; a child without one
				// leaves a null entry.
				m_CharAnimators[i] = child.GetComponentInChildren<Animator>();
				i++;
			}
		}
		m_CameraTrm = Camera.main.GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Space))
		{
			m_Active = !m_Active;
			Debug.LogWarning("m_Active " + m_Active); 
			for(int i = 0; i < m_CharAnimators.Length; i++)
			{
				m_CharAnimators[i].SetBool("WinActive1", m_Active);
			}
			if(m_Active)
				m_CameraTrm.SetTrigger("Start");
		}
	}
}
