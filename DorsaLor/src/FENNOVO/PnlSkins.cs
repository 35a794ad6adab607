/*
 * Drives a skin picker for one hero type. Button 0 is always the default skin with an empty key,
 * and the next buttons take the shop's skins in order, each marked worn, selected, locked or on
 * sale. The hero type and skin shown come from FakeSkinData or, when none was set, from the
 * current character. A click on an owned skin asks the player object to put it on and waits for
 * the change response, which reloads the panel. A click on any other skin only previews it through
 * m_OnPutOnSelectedSkinClbck. Character-switch and skin buy or change events also reload the
 * content.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DorsaLor.Info;
using SimpleJSONExt;
using CharacterInfo = DorsaLor.Info.CharacterInfo;

namespace FENNOVO
{
    public class PnlSkins : MonoBehaviour, IUpdateble, IAttachable, ITutorialBlocker
    {
      public Text m_LbBuySkin;
      public CashButton m_BtnBuySkin;
      public RectTransform m_RTrsGrSkins;

      public SkinSlotButton[] m_SkinButtons;

      private bool m_Started;
      /// <summary>
      /// Starts true, so the first Hide(true) is ignored and the first Hide(false) shows the panel.
      /// </summary>
      private bool m_Hidden = true;
      private bool m_Visible;

      /// <summary>
      /// HeroType.Count marks that no hero type was given; UpdateContent then takes the current
      /// character's type and active skin.
      /// </summary>
      private HeroType m_FakeHeroType = HeroType.Count;
      private string m_FakeSkin = string.Empty;

      /// <summary>
      /// m_CurrentSkin is the skin worn, m_SelectedSkin the one previewed, and m_Skin the key of
      /// the last clicked button; an empty string means the default skin.
      /// </summary>
      private string m_CurrentSkin;
      private string m_SelectedSkin;
      private string m_Skin;

      public UnityAction<string> m_OnPutOnSelectedSkinClbck;

      private void OnPutOnSelectedSkin(string skin)
      {
        if(m_OnPutOnSelectedSkinClbck != null)
          m_OnPutOnSelectedSkinClbck(skin);
      }

      public bool Visible
      {
        get { return m_Visible; }
        private set { m_Visible = value; }
      }

      void Awake()
      {
        GUIEventManager.m_OnSwitchCharacterClbck += CharSwitch;

        GUIEventManager.m_OnSkinBuyClbck += BuySkinResponse;
        GUIEventManager.m_OnSkinChangeClbck += ChangeSkinResponse;

        for (int i = 0; i < m_SkinButtons.Length; i++)
        {
          SkinSlotButton btn = m_SkinButtons[i];
          btn.m_OnBtnClickClbck += SkinClick;
        }
      }

      void OnEnable()
      {
        m_Visible = true;
      }

      /// <summary>
      /// Stores the hero type and skin to show; the panel is redrawn only while enabled and when
      /// ignoreUpdate is false, otherwise the next UpdateContent uses them.
      /// </summary>
      public void FakeSkinData(HeroType ht, string skin, bool ignoreUpdate = false)
      {
        m_FakeHeroType = ht;
        m_FakeSkin = skin;

        if (m_Visible && !ignoreUpdate)
          UpdateContent();
      }

      #region IAttachable

      /// <summary>
      /// Attaching to a parent shows the panel and redraws it; the parent argument is not used.
      /// </summary>
      public void SetParent(ICanParentScale parent)
      {
        Hide(false);
        UpdateContent();
      }

      #endregion

      /// <summary>
      /// Width the skin group covers from its anchor: with x at -40 and width 300 this gives 340.
      /// </summary>
      public float GetSkinsArea()
      {
        return Mathf.Abs(m_RTrsGrSkins.anchoredPosition.x) + m_RTrsGrSkins.sizeDelta.x;
      }

      #region IUpdateble
      public bool isInitialized()
      {
        return m_Started;
      }

      public bool isUpdateAllowed()
      {
        // Updates need both the started flag and the enabled state tracked in OnEnable and
        // OnDisable.
        return isInitialized() && m_Visible;
      }

      public void UpdateObject(float time)
      {
      }

      #endregion

      void UpdateContent()
      {
        PublicInfo activePublicInfo = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo();

        // The current character is used only while the sentinel is still set; once filled, the
        // type and skin stay until changed again by FakeSkinData or an event.
        if (m_FakeHeroType == HeroType.Count)
        {
          m_FakeHeroType = activePublicInfo.HeroType;
          m_FakeSkin = activePublicInfo.ActiveSkin;
        }

        // Redrawing resets the preview to the worn skin, and a null skin becomes the empty default
        // key.
        m_CurrentSkin = m_SelectedSkin = m_FakeSkin == null ? string.Empty : m_FakeSkin;

        int buttonIndex = 0;
        bool currentSkin = string.IsNullOrEmpty(m_CurrentSkin);
        bool selectedSkin = string.IsNullOrEmpty(m_SelectedSkin);
        // Button 0 is the default skin: never locked, and worn or selected when the matching key
        // is empty.
        m_SkinButtons[buttonIndex].SetInfo(m_FakeHeroType, string.Empty, false, currentSkin, selectedSkin);
        ++buttonIndex;

        //0 - default
        JSONClass allSkins = ShopParameters.GetAllSkins(StringBuffer.GetStringFromEnum(m_FakeHeroType));
        string key;

        int sbLenght = m_SkinButtons.Length;

        CharacterInfo playerSkinsInfo = GUIManager.m_MyGameManager.m_LandLord.GetCharacter(m_FakeHeroType);

        bool haveInfo = playerSkinsInfo != null;

        if (allSkins != null)
        {
          IEnumerator iterator = allSkins.GetEnumerator();
            // Filling stops when the buttons run out, so extra shop skins are not shown.
            while (buttonIndex < sbLenght && iterator.MoveNext())
            {
              key = ((KeyValuePair<string, JSONNode>)iterator.Current).Key;

              currentSkin = m_CurrentSkin.Equals(key);
              selectedSkin = m_SelectedSkin.Equals(key);

              bool sale = false;
              int discount = 0;


              if(((KeyValuePair<string, JSONNode>)iterator.Current).Value.AsObject.ContainsKey("discount") && ((KeyValuePair<string, JSONNode>)iterator.Current).Value["discount"].AsInt > 0)
              {
                sale = true;
                // A sale needs a positive discount, which is then clamped to 100; for example 150
                // shows as 100.
                discount = Mathf.Clamp(((KeyValuePair<string, JSONNode>)iterator.Current).Value["discount"].AsInt,0,100);
              }

              // With a character of this hero type, ownership is read from that character's
              // public info. Otherwise it is read from the land lord by hero type.
              if (haveInfo)
                m_SkinButtons[buttonIndex].SetInfo(m_FakeHeroType, key, !playerSkinsInfo.GetPublicInfo().DoIHaveSkin(key), currentSkin, selectedSkin, sale, discount);
              else
              {
                bool locked = !GUIManager.m_MyGameManager.m_LandLord.DoIHaveSkin(m_FakeHeroType, key);
                m_SkinButtons[buttonIndex].SetInfo(m_FakeHeroType, key, locked, currentSkin, selectedSkin, sale, discount);
              }

              m_SkinButtons[buttonIndex].gameObject.SetActive(true);
              ++buttonIndex;
            }
        }

        // Buttons left over after the last skin are hidden.
        for (int i = buttonIndex; i < m_SkinButtons.Length; i++)
        {
          m_SkinButtons[i].gameObject.SetActive(false);
        }
      }

      #region Actions/Broadcast Data

      private void CharSwitch(bool success, bool afterCreate)
      {
        if (success)
        {
          // The new character's data is stored even while the panel is inactive, so the next
          // redraw shows it.
          m_FakeHeroType = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().HeroType;
          m_FakeSkin = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().ActiveSkin;
        }

        if (!gameObject.activeSelf)
          return;

        if (success)
          UpdateContent();
      }

      #endregion

      #region Actions/Commands

      void SkinClick(ComplexButton cbtn)
      {
        // The click is handled only when the GUI manager's callback allows it.
        GUIManager.m_Instance.ButtonClick((allow) =>
                                          {
                                            if (allow)
                                            {
                                              SkinSlotButton mybtn = cbtn as SkinSlotButton;
                                              CharacterInfo chinfo = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter();
                                              PublicInfo pubinfo = chinfo.GetPublicInfo();

                                              m_Skin = mybtn.m_Skin;

                                              // Default button: when a skin is worn, ask to take
                                              // it off; otherwise only preview the default if
                                              // another skin is previewed.
                                              if (string.IsNullOrEmpty(m_Skin))
                                              {
                                                if(!string.IsNullOrEmpty(m_CurrentSkin))
                                                {
                                                  InstanceErrors error = GUIManager.m_MyGameManager.m_MyPlayer.ChangeSkin(chinfo.GetCharacterId(), string.Empty);
                                                  // On success the wait screen stays on until
                                                  // ChangeSkinResponse turns it off.
                                                  if (error == InstanceErrors.NoErrors)
                                                    GUIManager.m_Instance.SwitchWait(true);
                                                  else
                                                    GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(error), GUICanvasMessage.Kind.Normal);
                                                }
                                                else if(!string.IsNullOrEmpty(m_SelectedSkin))
                                                {
                                                  UpdateSelectionSkin();
                                                  OnPutOnSelectedSkin(m_Skin);
                                                }
                                              }
                                              else if (pubinfo.DoIHaveSkin(m_Skin))
                                              {
                                                if (!m_Skin.Equals(m_CurrentSkin))
                                                {
                                                  InstanceErrors error = GUIManager.m_MyGameManager.m_MyPlayer.ChangeSkin(chinfo.GetCharacterId(), m_Skin);
                                                  if (error == InstanceErrors.NoErrors)
                                                    GUIManager.m_Instance.SwitchWait(true);
                                                  else
                                                    GUIEventManager.OnMessageShow(LocalizationManager.GetErrorLocalization(error), GUICanvasMessage.Kind.Normal);
                                                }
                                                else if(!m_Skin.Equals(m_SelectedSkin))
                                                {
                                                  UpdateSelectionSkin();
                                                  OnPutOnSelectedSkin(m_Skin);
                                                }
                                              }
                                              else if(!m_Skin.Equals(m_SelectedSkin))
                                              {
                                                UpdateSelectionSkin();
                                                OnPutOnSelectedSkin(m_Skin);
                                              }
                                            }
                                          }, true);
      }

      /// <summary>
      /// Marks the clicked skin as previewed and updates the selection mark on the shown buttons
      /// only.
      /// </summary>
      void UpdateSelectionSkin()
      {
        m_SelectedSkin = m_Skin;
        for (int i = 0; i < m_SkinButtons.Length; i++)
        {
          if (!m_SkinButtons[i].gameObject.activeSelf)
            continue;

          m_SkinButtons[i].SelectSkin(string.Equals(m_SkinButtons[i].m_Skin, m_SelectedSkin));
        }
      }

      /// <summary>
      /// Only a successful purchase reloads the current character's type and skin and redraws the
      /// panel, so the new skin appears unlocked.
      /// </summary>
      void BuySkinResponse(RequestStatus status)
      {
        if (status == RequestStatus.Success)
        {
          m_FakeHeroType = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().HeroType;
          m_FakeSkin = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().ActiveSkin;

          UpdateContent();
        }
      }

      void ChangeSkinResponse(RequestStatus status)
      {
        // The wait screen from SkinClick is cleared whatever the status, and the panel reloads
        // only on success.
        GUIManager.m_Instance.SwitchWait(false);
        if (status == RequestStatus.Success)
        {
          m_FakeHeroType = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().HeroType;
          m_FakeSkin = GUIManager.m_MyGameManager.m_LandLord.GetCurrentCharacter().GetPublicInfo().ActiveSkin;

          UpdateContent();
        }
      }

      #endregion

      #region ITutorialBlocker implementation

      public virtual void BlockForTutorial(bool off)
      {
        for (int i = 0; i < m_SkinButtons.Length; i++)
        {
          m_SkinButtons[i].BlockForTutorial(off);
        }
      }

      #endregion

      #region IComponentView implementation

      public void Switch(bool off, bool force = false)
      {
        for (int i = 0; i < m_SkinButtons.Length; i++)
        {
          m_SkinButtons[i].SwitchButton(off, force);
        }
      }

      /// <summary>
      /// Repeated calls with the same value do nothing; animate is not used.
      /// </summary>
      public void Hide(bool hide, bool animate = false)
      {
        if (m_Hidden == hide)
          return;

        m_Hidden = hide;

        if(m_Hidden)
          m_RTrsGrSkins.gameObject.SetActive(false);
        else
          m_RTrsGrSkins.gameObject.SetActive(true);

        gameObject.SetActive(!hide);
      }

      public virtual void ForceHide(ICanParentScale parent)
      {
      }

      #endregion

      void OnDisable()
      {
        m_Visible = false;
      }

      void OnDestroy()
      {
        GUIEventManager.m_OnSwitchCharacterClbck -= CharSwitch;
        GUIEventManager.m_OnSkinBuyClbck -= BuySkinResponse;
        GUIEventManager.m_OnSkinChangeClbck -= ChangeSkinResponse;
      }
    }
}
