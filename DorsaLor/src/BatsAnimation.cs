/*
 * Makes bat eyes blink: each child of "AllBats" becomes a OneEye that stays open for a random 5–10
 * seconds, then shrinks its Y scale to zero over 0.15 seconds and snaps back open. If a "Bats"
 * child exists, a BaseObject entering the trigger shows it, hides every eye for WaitingTime, and a
 * coroutine hides "Bats" again after the same time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BatsAnimation : VisualAnimation
{
	class OneEye {
		Transform m_GameObjectTrm;
		float m_Time;
		float m_InitialScaleY;
		EyeStatus m_Status;

		public OneEye(Transform obj) {
			// Status starts at Open, the enum's default, so the first blink comes after this
			// random delay.
			m_Time = Random.Range(MinOpenTime, MaxOpenTime);
			m_GameObjectTrm = obj;
			m_InitialScaleY = m_GameObjectTrm.localScale.y;
		}

		void ChangeScale(float scale) {
			Vector3 newLocalScale = m_GameObjectTrm.localScale;
			newLocalScale.y = m_InitialScaleY * scale;
			m_GameObjectTrm.localScale = newLocalScale;
		}
		public void TurnOff() {
			m_Status = EyeStatus.Waiting;
			m_Time = WaitingTime;
			ChangeScale(0);
		}

		public void Update(float deltaTime) {
			m_Time -= deltaTime;
			switch(m_Status) {
			case EyeStatus.Open:
				if(m_Time <= 0.0f) {
					m_Status = EyeStatus.Closed;
					m_Time = ClosedTime;
				}
				break;
			case EyeStatus.Closed:
				if(m_Time <= 0.0f) {
					m_Status = EyeStatus.Open;
					m_Time = Random.Range(MinOpenTime, MaxOpenTime);
					ChangeScale(1);
				}else{
					// m_Time falls from ClosedTime to zero, so Y scale falls from full to nothing;
					// the reopen frame snaps it back to full.
					ChangeScale( Mathf.Max(0, m_Time / ClosedTime) );
				}
				break;
			case EyeStatus.Waiting:
				if(m_Time <= 0.0f) {
					m_Status = EyeStatus.Open;
					m_Time = Random.Range(MinOpenTime, MaxOpenTime);
					ChangeScale(1);
				}
				break;
			}
		}
	}

	enum EyeStatus
	{
		Open,
		Closed,
		Waiting,
	}

	List<OneEye> m_BatEyes;
	const float MinOpenTime = 5.0f;
	const float MaxOpenTime = 10.0f;
	const float ClosedTime = 0.15f;
	const float WaitingTime = 10.0f;
	GameObject m_Bats;

	override protected void Start()
	{
		base.Start();
		Transform batsTransform = m_Transform.Find("Bats");
		if(batsTransform != null)
			m_Bats = batsTransform.gameObject;
		// Assumes an "AllBats" child; each of its direct children is one eye.
		Transform childTrm = m_Transform.Find("AllBats");
		m_BatEyes = new List<OneEye>();
		foreach (Transform child in childTrm)
		{
			OneEye newBat = new OneEye(child);
			m_BatEyes.Add(newBat);
		}
	}

	void Update ()
	{
		foreach (OneEye oneEye in m_BatEyes)
		{
			oneEye.Update(Time.deltaTime);
		}	
	}

	void OnTriggerEnter(Collider collision)
	{
		if(m_Bats != null) 
		{
			BaseObject obj = CollidersLayerHelper.GetBaseObject(collision);
			if(obj != null)
			{
				m_Bats.SetActive(true);
				foreach(OneEye eye in m_BatEyes)
				{
					eye.TurnOff();
				}
				StartCoroutine(DeactivateLater(WaitingTime));
			}
		}
	}

	IEnumerator DeactivateLater(float time)
	{
		yield return new WaitForSeconds(time);
		m_Bats.SetActive(false);
	}
}
