/*
 * Steps a guild type between two integer borders and shows its localized name. SetBorders fills
 * static limits 0 and 1, which all instances share and each Awake rewrites. The type is cast to
 * and from GuildApi.GuildType by its integer value.
 */
using UnityEngine.UI;
using UnityEngine;
using DorsaLor.Guild;

namespace FENNOVO
{
    /// <summary>
    /// Тип гильдии
    /// </summary>
    public class GuildTypeValue : AdjustedValue
    {
        public Text m_Value;         

        GuildApi.GuildType m_GuildType;

        static int c_MinGuildType;
        static int c_MaxGuildType;

        public override void Localize()
        {
            m_Header.text = LocalizationManager.GetLocalization("win_gm_guilded_gt");
        }

        protected override void SetBorders()
        {
            c_MinGuildType = 0;
            c_MaxGuildType = 1;
        }

        public override void SetDefaultValue()
        {
            // force makes the text and button locks update even if m_GuildType already holds the
            // default value.
            SetCurrentValue((GuildApi.GuildType)c_MinGuildType, true);
        }
        protected override void ChangeValue(bool down)
        {
            int ogt = (int)m_GuildType;
            // Clamp keeps the step in range: from 1 an up step gives 2, which is clamped back to
            // 1, and SetCurrentValue then sees no change and does nothing.
            ogt = Mathf.Clamp(down ? ogt - 1 : ogt + 1, c_MinGuildType, c_MaxGuildType);
            SetCurrentValue((GuildApi.GuildType)ogt);
        }

        public void SetCurrentValue(GuildApi.GuildType value, bool force = false)
        {
            if (m_GuildType != value || force)
            {       
                m_GuildType = value;
                m_Value.text = LocalizationManager.GetGuildTypeLocalization(m_GuildType);
                TryToLockButtons();
            }
        }
        protected override bool CanGoDown()
        {
            int ogt = (int)m_GuildType;
            return ogt != c_MinGuildType;
        }
        protected override bool CanGoUp()
        {
            int ogt = (int)m_GuildType;
            return ogt != c_MaxGuildType;
        }
        public GuildApi.GuildType GetGuildType()
        {
            return m_GuildType;
        }
    }
}
