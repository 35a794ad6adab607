/*
 * Drives one skin entry with a select toggle, a check-mark toggle and a buy button with a price.
 * Selecting an owned skin, or the hero's own type, sets the check mark, and setting the check mark
 * forces selection on, so the two toggles stay in step. Owners register handlers with
 * AddChangeListener and AddBuyListener; both fire with this entry, and only when Skin is
 * non-empty.
 */
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;

namespace FENNOVO
{
    public class SkinInfo : MonoBehaviour
    {
        public Text m_SkinName;
        public Toggle m_TglSelect;
        public Toggle m_TglCheckMark;
        public Button m_BtnBuy;
        public PriceButton m_Price;

        UnityAction<SkinInfo> m_OnChangeClbck;
        public void AddChangeListener(UnityAction<SkinInfo> ev)
        {
            m_OnChangeClbck += ev;
        }

        void OnChange()
        {
            if (m_OnChangeClbck != null)
                m_OnChangeClbck(this);
        }

        UnityAction<SkinInfo> m_OnBuyClbck;
        public void AddBuyListener(UnityAction<SkinInfo> ev)
        {
            m_OnBuyClbck += ev;
        }

        void OnBuy()
        {
            if (m_OnBuyClbck != null)
                m_OnBuyClbck(this);
        }

        private string m_Skin;
        public string Skin
        {
            get { return m_Skin; }
            set
            {
                m_Skin = value;
                // A null or empty skin keeps the previous name text.
                if (!string.IsNullOrEmpty(m_Skin))
                {
                    m_SkinName.text = LocalizationManager.GetSkinNameLocalization(m_Skin);
                }
            }
        }

        private void Awake()
        {
            m_TglSelect.onValueChanged.AddListener(Change);
            m_TglCheckMark.onValueChanged.AddListener(CheckMark);
            m_BtnBuy.onClick.AddListener(Buy); 
        }

        public void SetToggles(bool have)
        {
            // Owned skins hide the buy button; the toggles themselves are not changed.
            m_BtnBuy.gameObject.SetActive(!have);
        }

        public void SetIcon()
        {

        }

        public void SetPrice(Price price)
        {
            m_Price.SetPrice(price);
        }

        void Change(bool on)
        {
            if (on)
            {
                // A skin string equal to the hero type's string counts as owned.
                if(GUIManager.m_MyGameManager.m_MyPlayer.DoIHaveSkin(m_Skin) || string.Equals(m_Skin, GUIManager.m_MyGameManager.m_MyPlayer.m_HeroType.GetStringFromEnum()) )
                {
                    SetCheckMark(true);
                }

                if (!string.IsNullOrEmpty(m_Skin))
                {
                    OnChange();
                }
            }
        }

        void CheckMark(bool on)
        {
            if (on)
            {
                // Turning the mark on from off fires Change(true) through the select toggle's
                // listener; when Change itself set the mark, select is already on, so the toggle
                // raises no new event and no loop forms.
                m_TglSelect.isOn = true;
            }
        }

        public void SetTglSelect(bool on)
        {
            m_TglSelect.isOn = on;
        }

        public void SetCheckMark(bool on)
        {
            m_TglCheckMark.isOn = on;
        }

        void Buy()
        {
            if (!string.IsNullOrEmpty(m_Skin))
            {
                OnBuy();
            }
            else
            {
                // Fixed English text, not localized.
                GUIEventManager.OnMessageShow("Skin name is empty", GUICanvasMessage.Kind.Normal);
            }
        }
    }
}
