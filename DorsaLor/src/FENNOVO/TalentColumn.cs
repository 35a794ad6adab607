using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
	/// <summary>
	/// One row of the learnt-spells panel shown as a column of talent slots. AddTalent fills the
	/// next free slot; the slots' click, press and release reach the panel through the column.
	/// </summary>
	public class TalentColumn : MonoBehaviour
	{
		public List<TalSlotButton> m_Slots;
		/// <summary>
		/// One mark a slot, shown while its talent is the activated one (optional).
		/// </summary>
		public List<GameObject> m_ActiveMarks;

		public UnityAction<TalSlotButton> m_OnSlotClkClbck;
		public UnityAction<TalSlotButton> m_OnSlotDownClbck;
		public UnityAction<TalSlotButton> m_OnSlotUpClbck;

		private int m_Filled;

		public void Init()
		{
			for (int i = 0; i < m_Slots.Count; i++)
			{
				m_Slots[i].m_OnBtnClickClbck += SlotClick;
				m_Slots[i].m_OnBtnDownClbck += SlotDown;
				m_Slots[i].m_OnBtnUpClbck += SlotUp;
			}
			Clear();
		}

		/// <summary>
		/// Empties every slot.
		/// </summary>
		public void Clear()
		{
			m_Filled = 0;
			for (int i = 0; i < m_Slots.Count; i++)
			{
				m_Slots[i].SetInfo(null);
				SetActiveMark(i, false);
			}
		}

		/// <summary>
		/// A talent beyond the last slot is not shown.
		/// </summary>
		public void AddTalent(TalentBase talent, bool activated, bool locked)
		{
			if (m_Filled >= m_Slots.Count)
				return;

			m_Slots[m_Filled].SetInfo(talent, locked);
			SetActiveMark(m_Filled, activated);
			m_Filled++;
		}

		private void SetActiveMark(int index, bool on)
		{
			if (m_ActiveMarks != null && index < m_ActiveMarks.Count && m_ActiveMarks[index] != null)
				m_ActiveMarks[index].SetActive(on);
		}

		public void SwitchButton(bool off, bool force = false)
		{
			for (int i = 0; i < m_Slots.Count; i++)
			{
				m_Slots[i].SwitchButton(off, force);
			}
		}

		public void BlockForTutorial(bool off)
		{
			for (int i = 0; i < m_Slots.Count; i++)
			{
				m_Slots[i].BlockForTutorial(off);
			}
		}

		private void SlotClick(ComplexButton cbtn)
		{
			if (m_OnSlotClkClbck != null)
				m_OnSlotClkClbck(cbtn as TalSlotButton);
		}

		private void SlotDown(TalSlotButton tsBtn)
		{
			if (m_OnSlotDownClbck != null)
				m_OnSlotDownClbck(tsBtn);
		}

		private void SlotUp(TalSlotButton tsBtn)
		{
			if (m_OnSlotUpClbck != null)
				m_OnSlotUpClbck(tsBtn);
		}
	}
}
