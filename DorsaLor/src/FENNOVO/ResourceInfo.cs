/*
 * Shows one resource icon with an amount, wrapped in a rich-text color tag that turns red when the
 * player lacks the resource. The first SetInfo shows a given value. The second shows a
 * Price.OnePrice, either as the player's current stock against the price or as the price alone.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class ResourceInfo : MonoBehaviour
	{
		public Image m_Icon;
		public Text m_Amount;

        private RectTransform _RTransform;
        public RectTransform m_RTransform
        {
            get
            {
                // Cached on the first read; casting a plain Transform to RectTransform gives null,
                // and in that case the lookup repeats on every read.
                if(_RTransform == null)
                {
                    _RTransform = transform as RectTransform;
                }
                return _RTransform;
            }
            set
            {
                _RTransform = value;
            }
        }

		public void SetInfo(PriceType ptype, int value, bool showNotEnough = false)
		{
			m_Icon.sprite = GUIPool.m_Instance.GetResourceImage(ptype);

			// Without showNotEnough, the value always uses the default color.
			if(showNotEnough)
			{
				if(GUIManager.m_MyGameManager.m_LandLord.IsResourcesEnough(ptype, value))
				{
					m_Amount.text = "<color=" + GUIColors.DEF_HEX + ">" + value.ToString() + "</color>";
				}
				else
				{
					m_Amount.text = "<color=" + GUIColors.RED_HEX + ">" + value.ToString() + "</color>";
				}
			}
			else
			{			
				m_Amount.text = "<color=" + GUIColors.DEF_HEX + ">" + value.ToString() + "</color>";
			}
		}

		public void SetInfo(Price.OnePrice onePrice, bool compare = true, bool showNotEnough = true)
		{
			m_Icon.sprite = GUIPool.m_Instance.GetResourceImage(onePrice);

            // Only Magic, Crystals and Unics read a stock from the LandLord; any other type leaves
            // value at 0.
            int value = 0;
            switch (onePrice.m_Type)
            {
                case PriceType.Magic:
                    value = GUIManager.m_MyGameManager.m_LandLord.Magic;
                    break;
                case PriceType.Crystals:
                    value = GUIManager.m_MyGameManager.m_LandLord.Crystals;
                    break;
                case PriceType.Unics:
                    value = GUIManager.m_MyGameManager.m_LandLord.Unics;
                    break;
                default:
                    break;
            }


            // Compare mode prints the owned stock over the cost, e.g. 40 crystals against a price
            // of 100 gives a red "40" followed by " / 100"; the cost part has no color tag.
            if (compare)
			{
				if(GUIManager.m_MyGameManager.m_LandLord.IsResourcesEnough(onePrice))
				{					
					m_Amount.text = "<color=" + GUIColors.DEF_HEX + ">" + value + "</color>";
				}
				else
				{
					m_Amount.text = "<color=" + GUIColors.RED_HEX + ">" + value + "</color>";
				}

				m_Amount.text += " / " + onePrice.m_Count;
			}
			else
			{
				// Without compare, only the cost is shown, in red when it is not affordable,
				// unless showNotEnough is false.
				if(showNotEnough)
				{
					if(GUIManager.m_MyGameManager.m_LandLord.IsResourcesEnough(onePrice))
					{
						m_Amount.text = "<color=" + GUIColors.DEF_HEX + ">" + onePrice.m_Count.ToString() + "</color>";
					}
					else
					{
						m_Amount.text = "<color=" + GUIColors.RED_HEX + ">" + onePrice.m_Count.ToString() + "</color>";
					}
				}
				else
				{			
					m_Amount.text = "<color=" + GUIColors.DEF_HEX + ">" + onePrice.m_Count.ToString() + "</color>";
				}
			}
			
			
		}

		public void Switch (bool off)
		{
			gameObject.SetActive (!off);
		}
	}
}
