/*
 * One wave row with mob slots: Awake hooks each slot button and the house button, and a slot click
 * is turned into the slot's list index and reported through m_OnSlotClickClbck together with this
 * wave. The weights are plain stored values.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
public class MobWave : MonoBehaviour
{
	public Text							m_Time;
	public List<MobButton>				m_Slots;
	public MobHouseButton				m_BtnMobHouse;
	public GameObject					m_GrTime;

	public UnityEngine.Events.UnityAction<MobWave,MobButton,int> m_OnSlotClickClbck;

	private int							m_MaxWeight = 0;
	private int							m_CurrWeight = 0;

	[System.NonSerialized]
	public RectTransform				m_RTransform;

	private BuildingType				m_BType;

	private void OnSlotClick (MobButton mbtn, int index)
	{
		if (m_OnSlotClickClbck != null)
			m_OnSlotClickClbck(this, mbtn, index);
	}

	public int MaxWeight
	{
		get 			{ return m_MaxWeight; }
		set 			{ m_MaxWeight = value; }
	}

	public int CurrWeight
	{
		get 			{ return m_CurrWeight; }
		set 			{ m_CurrWeight = value; }
	}

	private void Awake ()
	{
		// Set at runtime only, because the field is NonSerialized.
		m_RTransform = transform as RectTransform;

		m_BtnMobHouse.m_OnClickClbck += HouseClick;

		for (int i = 0; i < m_Slots.Count; i++)
		{
			MobButton mb = m_Slots[i];

			mb.m_OnBtnClickClbck += SlotClick;
		}
	}

	private void SlotClick (ComplexButton cbtn)
	{
		MobButton mbtn = cbtn as MobButton;

		// Clicks from a button that is not a MobButton are ignored.
		if (mbtn == null)
			return;

		// The index is the button's position in m_Slots; a button that is not in the list gives
		// -1.
		int index = m_Slots.FindIndex(
			(MobButton bt) =>
			{
				return (bt == mbtn);
			} );

		OnSlotClick(mbtn, index);
	}

	private void HouseClick (MobHouseButton btn)
	{
	}

	public void UpdateSlot (int index, MobType mtype)
	{
	}

	private void HireMobCallBack (bool result, int index, MobType mtype)
	{
	}
}
}
