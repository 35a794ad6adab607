 /*
  * Shows one characteristic's localized name and description next to a value string. Switch turns
  * the panel on or off.
  */
 using System;
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Info;

namespace FENNOVO
{
    public class PnlStatInfo : MonoBehaviour
    {
      public Text m_Header;
      public Text m_Message;
      public Image m_Icon;
      public Text m_Value;

      /// <summary>
      /// Set only at runtime by SetParams, and kept out of Unity's serialized data.
      /// </summary>
      [NonSerialized]
      public CharacteristicType m_CType;

      void Awake()
      {
      }

      public void SetParams(CharacteristicType ctype, string value)
      {
        m_CType = ctype;
        m_Value.text = value;
        m_Header.text = LocalizationManager.GetCharacteristicLocalization(ctype);
        m_Message.text = LocalizationManager.GetCharacteristicDescriptionLocalization(ctype);
      }

      public void Switch(bool off)
      {
        gameObject.SetActive(!off);
      }
    }
}
