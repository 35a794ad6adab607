/*
 * Card for one mob type in the hiring list: a press on its select button goes through
 * GUIManager.ButtonClick, and only when that callback reports allow does m_OnBtnClickClbk receive
 * this card.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
public class MobInfo : MonoBehaviour
{
	public Text				m_MobName;
	public Text				m_HP;
	public Text				m_Damage;
	public MobSelButton		m_BtnSelMob;
	public RectTransform	m_GrParams;
	public RectTransform	m_GrButton;

	public RectTransform	m_RTransform;

	public UnityEngine.Events.UnityAction<MobInfo>		m_OnBtnClickClbk;

	public MobType			m_MType;

	private void OnBtnClick ()
	{
		if (m_OnBtnClickClbk != null)
			m_OnBtnClickClbk(this);
	}

	private void Awake ()
	{
		m_BtnSelMob.m_OnBtnClickClbck += SelectMob;
	}

	private void SelectMob (ComplexButton cbtn)
	{
		GUIManager.m_Instance.ButtonClick( (allow) => {
			if (allow)
			{
				OnBtnClick();
			}}, false);
	}
}
}
