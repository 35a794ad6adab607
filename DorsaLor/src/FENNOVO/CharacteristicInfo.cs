/*
 * Displays one characteristic row: an icon, a localised header and a coloured value, optionally
 * followed by an improvement amount in a second colour. ConvertTypes and SetDamageInfo map
 * gameplay types onto ParamType, and SetInfo then chooses the value format for that type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class CharacteristicInfo : MonoBehaviour
    {
        public enum ParamType { Armor, Resistance, ArmorPentr, SpellPentr, Hitpoints, Speed, Cooldown, DamPhys, DamMag, DamStun, Duration, Damage, Distance, Radius, Count }

        /// <summary>
        /// These are Unity rich-text templates. With value 12 and improvement 3, the compare form
        /// yields "&lt;color=A&gt;12&lt;/color&gt; &lt;color=B&gt;(3)&lt;/color&gt;", where A is
        /// the parameter colour and B is CHRINF_PRM_UP.
        /// </summary>
        private static string c_OrdinaryParam = "<color={0}>{1}</color>";
        private static string c_CompareParam = "<color={0}>{1}</color> <color={2}>({3})</color>";

        public Image m_Icon;
        public Text m_Header;

        public Text m_Value;
        ParamType m_PType;

        bool m_Hidden;

        public static CharacteristicInfo.ParamType ConvertTypes(CharacteristicType type)
        {
            // Only the four defensive characteristics have a mapping; any other type falls back to
            // Armor.
            switch (type)
            {
                case CharacteristicType.Armor:
                    return ParamType.Armor;
                case CharacteristicType.Resistance:
                    return ParamType.Resistance;
                case CharacteristicType.ArmorPenetration:
                    return ParamType.ArmorPentr;
                case CharacteristicType.SpellPenetration:
                    return ParamType.SpellPentr;
                default:
                    return ParamType.Armor;
            }
        }

		public void SetDamageInfo(DamageType dtype, float value, int up = 0)
		{
			// Every damage type other than Physic is shown as magic damage.
			if (dtype == DamageType.Physic)
            {	
				SetInfo(CharacteristicInfo.ParamType.DamPhys, value, false, up);
            }
            else
            {
				SetInfo(CharacteristicInfo.ParamType.DamMag, value, false, up);
            }
		}

        public void SetInfo(ParamType ptype, float value, bool forHero, int up = 0)
        {
            m_PType = ptype;
            // Both damage kinds share the Damage header text but keep their own icons.
            ParamType stype = (m_PType == ParamType.DamMag || m_PType == ParamType.DamPhys) ? ParamType.Damage : m_PType;
            m_Icon.sprite = GUIPool.m_Instance.GetCharacteristicsIcon(m_PType);
            m_Header.text = LocalizationManager.GetCharacteristicsPrmLocalization(stype);

            string upStr = null;
            // A zero improvement means none: upStr stays null and the plain template is used.
            if(up != 0)
            {
                upStr = SunnyFunctions.GetStringFromRoundedFloat(up, ElementBase.Precision);
            }

            switch (m_PType)
            {
                // Speed never shows an improvement, even when up is non-zero.
                case ParamType.Speed:
                {
                    m_Value.text = string.Format(c_OrdinaryParam, GUIColors.GetColorForParam(m_PType), value.ToString());
                }
                break;
                
                case ParamType.Armor:
                case ParamType.Resistance:
                case ParamType.ArmorPentr:
                case ParamType.SpellPentr:
                {
                    // For heroes these stats show as a rounded percentage with a "%" suffix, and
                    // the improvement is ignored.
                    if(forHero)
                    {
                        m_Value.text = string.Format(c_OrdinaryParam, GUIColors.GetColorForParam(m_PType), StringBuffer.GetConcatString(ElementBase.RoundFloatPercentage(value).ToString(), "%"));
                    }
                    else
                    {
                        if (up != 0)
                        {
                            m_Value.text = string.Format(c_CompareParam, GUIColors.GetColorForParam(m_PType), value.ToString(), GUIColors.CHRINF_PRM_UP, upStr);
                        }
                        else
                        {
                            m_Value.text = string.Format(c_OrdinaryParam, GUIColors.GetColorForParam(m_PType), value.ToString());
                        }
                    }
                }
                break;

                case ParamType.Cooldown:
                {
                    // Cooldown values carry the localised seconds suffix, and the improvement does
                    // not.
                    if (up != 0)
                    {
                        m_Value.text = string.Format(c_CompareParam,
                                               GUIColors.GetColorForParam(m_PType),
                                               StringBuffer.GetConcatString(value.ToString(), LocalizationManager.c_Sec),
                                               GUIColors.CHRINF_PRM_UP,
                                               upStr);
                    }
                    else
                    {
                        m_Value.text = string.Format(c_OrdinaryParam,
                                               GUIColors.GetColorForParam(m_PType),
                                               StringBuffer.GetConcatString(value.ToString(), LocalizationManager.c_Sec));
                    }
                }
                break;

                default:
                {
                    if (up != 0)
                    {
                        m_Value.text = string.Format(c_CompareParam, GUIColors.GetColorForParam(m_PType), value.ToString(), GUIColors.CHRINF_PRM_UP, upStr);
                    }
                    else
                    {
                        m_Value.text = string.Format(c_OrdinaryParam, GUIColors.GetColorForParam(m_PType), value.ToString());
                    }
                }
                break;
            }
        }

        public void Hide(bool hide)
        {
            // m_Hidden starts false, so Hide(false) on a fresh row does nothing even if its
            // GameObject is inactive; SetActive runs only when the requested state differs from
            // the stored one.
            if(m_Hidden == hide)
            {
                return;
            }
            m_Hidden = hide;
            gameObject.SetActive(!hide);
        }
    }
}
