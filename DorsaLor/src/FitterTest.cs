/*
 * Exercises a CustomFitter by adding button instances under a content RectTransform, hiding the
 * fitter and logging each dimension-change callback. Awake loads the button prefab once and wires
 * the buttons and the callback; m_Objects records added instances in order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FitterTest : MonoBehaviour
{
	#region Fields
	public Button m_Add;
	public Button m_Remove;
	public Button m_Hide;
	public CustomFitter m_Fitter;
	public RectTransform m_Content;
	GameObject m_PrfBtnAction;
	List<RectTransform> m_Objects;
	#endregion
	#region Methods
	void Awake()
	{
		if (m_PrfBtnAction == null)
			m_PrfBtnAction = PrefabManager.LoadUnsortedPrefab (PrefabUnsorted.BtnAction) as GameObject;

		m_Objects = new List<RectTransform > ();

		m_Add.onClick.AddListener (Add);
		m_Remove.onClick.AddListener (Remove);
		m_Hide.onClick.AddListener (Hide);

		m_Fitter.m_OnDimensionChangeClbck += FitterChange;
	}

	void Add()
	{
		Debug.LogError ("Add");
		m_Fitter.gameObject.SetActive (true);

		GameObject go = Instantiate (m_PrfBtnAction) as GameObject;
		RectTransform rt = go.GetComponent<RectTransform> ();
		// Passing false keeps the prefab's local layout values rather than its world position.
		rt.SetParent (m_Content, false);
		m_Objects.Add (rt);			
	}

	void Remove()
	{
		Debug.LogError ("Remove");
		GameObject go = Instantiate (m_PrfBtnAction) as GameObject;
		RectTransform rt = go.GetComponent<RectTransform> ();
		rt.SetParent (m_Content, false);
		// With nothing recorded the list is left unchanged; otherwise its last entry is dropped
		// from the list.
		if (m_Objects.Count > 0)
			m_Objects.Remove (m_Objects[m_Objects.Count-1]);
	}

	void Hide()
	{
		Debug.LogError ("Hide");
		m_Fitter.gameObject.SetActive (false);		
	}

	void FitterChange()
	{
		Debug.LogError ("FitterChange");
	}

	void Update()
	{
		// Logs once per frame while enabled.
		Debug.Log ("Update");
	}
	#endregion
}
