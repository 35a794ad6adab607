/*
 * Pops up a notice when achievements complete. AchieveComplete records ids only on a Success
 * status and starts the animation if it is not already running. Update advances the age while
 * animating, scaling and fading the group in over 0.4 s, holding it for 2 s, then fading it over
 * 0.3 s; once the age reaches the 2.7 s lifetime, SetCurrent keeps the group on while ids remain
 * and hides it otherwise. Disabling clears the ids and hides the group.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GUICanvasAchieveEvents : MonoBehaviour {
    public Text m_Header;
    public Text m_AchieveName;
	public CanvasGroup m_CanGroup;
	public RectTransform m_RTrsIconHolder;


	private List<int> m_Completed;
	private bool m_Animate=false;
	private float m_Age=0;
	private RectTransform m_RtrsIcon;
	private const float m_AppearTime = 0.4f;
	private const float m_WaitTime =2;
	private const float m_DisappearTime = 0.3f;
	/// <summary>
	/// Static durations computed in Awake: 0.4 + 2 = 2.4 before the fade and 2.7 in total.
	/// </summary>
	private static float m_LifeTime;
	private static float m_TimeBeforeDisappear;
	private const float m_Angle = 2.042035f;
	private static float m_Delta;
	private  Vector3 m_Vector;
	private float m_Alpha;


    #region INIT
	private void Awake()
	{
		
		// The sine argument runs from 0 to m_Angle over the appear phase; at age 0.2 it is m_Angle
		// / 2.
		m_Delta = m_Angle/(m_AppearTime);
		m_TimeBeforeDisappear=  m_AppearTime+m_WaitTime;
		m_LifeTime = m_TimeBeforeDisappear+m_DisappearTime;
		m_Completed = new List<int> ();
	}



	void ClearCompleted()
	{
		m_Completed.Clear ();
		m_Animate = false;
		SwitchGroup ();
	}

	void AchieveComplete(int id, RequestStatus status)
	{
		if (status != RequestStatus.Success) {
			return;
		}

		m_Completed.Add (id);
		if (!m_Animate) {
			m_Animate = true;
			SwitchGroup();
			SetCurrent ();
		}

	}
	void SetCurrent()
	{
		if (m_Completed.Count > 0) {
		}
		else {
			m_Animate = false;
            SwitchGroup();
        }
	}




	#endregion
    #region UPDATE

    void Update()
	{

		if (m_Animate) {
			Animate ();
			m_Age += Time.deltaTime;
			if (m_Age >= m_LifeTime) {

				SetCurrent ();
			}
		}
	}

    void SwitchGroup() {
	    m_CanGroup.gameObject.SetActive(m_Animate);
	}
	void Animate()
	{
		if (m_Age < m_AppearTime) {
			float angl = m_Delta * m_Age;

			// Scale is the sine times 1.4, and alpha takes the same value capped at 1.
			float sizAnim=Mathf.Sin(angl) * 1.4f;
				
			m_Vector=m_CanGroup.transform.localScale;
			m_Vector.x=m_Vector.y= sizAnim;
			m_CanGroup.transform.localScale =m_Vector ;
				

			m_Alpha=m_CanGroup.alpha;
			m_Alpha= sizAnim;
			m_CanGroup.alpha = Mathf.Min(1, m_Alpha);
				
		} else if (m_Age >= (m_TimeBeforeDisappear)) {
				
				
			m_Alpha=m_CanGroup.alpha ;
			// At age 2.55 alpha is 1 - (2.55 - 2.4) / 0.3 = 0.5, and it is floored at 0.
			m_Alpha=1 - (m_Age - (m_TimeBeforeDisappear)) / m_DisappearTime;

			m_CanGroup.alpha = Mathf.Max(0,m_Alpha);
		}


	}

	public void Switch(bool on){
		gameObject.SetActive (on);
	}
	void OnDisable(){
		ClearCompleted ();
	}


	#endregion



}
