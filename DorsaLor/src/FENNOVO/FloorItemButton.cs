using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FENNOVO
{
	/// <summary>
	/// Button for an item lying on the floor near the player: shows the item's icon and reports the
	/// press (m_OnBtnDownClbck) so the item is picked up at once.
	/// </summary>
	public class FloorItemButton : ComplexButton
	{
		public Image m_Ico;

		public UnityAction<ComplexButton> m_OnBtnDownClbck;

		[System.NonSerialized]
		public ItemOnTheFloor m_FloorItem;

		protected override void SetInfo(params object[] obj)
		{
			if (obj == null || obj.Length == 0) return;

			m_FloorItem = obj[0] as ItemOnTheFloor;
			ItemNew item = (m_FloorItem != null && m_FloorItem.m_Item != null) ? m_FloorItem.m_Item.m_Item : null;
			Sprite sprite = item != null ? item.GetItemImage() : null;
			if (m_Ico != null)
			{
				m_Ico.enabled = sprite != null;
				m_Ico.sprite = sprite;
			}
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			if (eventData.button != PointerEventData.InputButton.Left) return;
			// A blocked button (pick-up under way) takes no more presses.
			if (m_Locked || m_BlockForTutorial || !IsInteractable()) return;
			if (m_OnBtnDownClbck != null) m_OnBtnDownClbck(this);
		}

		public override void ClearForBuffer()
		{
			base.ClearForBuffer();
			m_OnBtnDownClbck = null;
			m_FloorItem = null;
		}
	}
}
